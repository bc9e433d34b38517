// Stand-in for HOTween's HOTween class (tween engine entry point), for running the game off-engine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		static readonly List<Tweener> tweens = new List<Tweener>();
		static bool hooked;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Hook();
			Tweener t = new Tweener(target, duration, parms);
			tweens.Add(t);
			return t;
		}

		// Jumps the target's unfinished tweens to their end (OnComplete fires); returns how many.
		public static int Complete(object target)
		{
			int n = 0;
			foreach (Tweener t in tweens.ToArray()) {
				if (t.target == target && !t.completed && !t.killed) {
					t.Finish();
					n++;
				}
			}
			return n;
		}

		public static int Kill(object target)
		{
			int n = 0;
			foreach (Tweener t in tweens.ToArray()) {
				if (t.target == target && !t.killed) {
					t.Kill();
					n++;
				}
			}
			return n;
		}

		internal static void Remove(Tweener t)
		{
			tweens.Remove(t);
		}

		static void Hook()
		{
			if (hooked)
				return;
			hooked = true;
			EngineHost.AfterUpdate += Step;
			EngineHost.Resetting += Clear;
		}

		static void Step()
		{
			float dt = Time.deltaTime;
			foreach (Tweener t in tweens.ToArray()) {
				if (t.killed)
					continue;
				// A tween on a destroyed engine object is dropped.
				if (t.TargetDestroyed)
					t.Kill();
				else {
					// A tween whose step throws (e.g. no such property) is dropped, then the error surfaces.
					try {
						t.Step(dt);
					} catch {
						t.Kill();
						throw;
					}
				}
			}
		}

		static void Clear()
		{
			foreach (Tweener t in tweens)
				t.killed = true;
			tweens.Clear();
			EngineHost.AfterUpdate -= Step;
			EngineHost.Resetting -= Clear;
			hooked = false;
		}

		// Easing curves over normalized time t in [0,1] (Penner's equations).
		internal static float Ease(EaseType ease, float t)
		{
			switch (ease) {
			case EaseType.EaseInQuint:
				return t * t * t * t * t;
			case EaseType.EaseOutQuint:
				t -= 1f;
				return t * t * t * t * t + 1f;
			case EaseType.EaseInOutQuint:
				if (t < 0.5f)
					return 16f * t * t * t * t * t;
				t -= 1f;
				return 16f * t * t * t * t * t + 1f;
			case EaseType.EaseOutBounce:
				if (t < 1f / 2.75f)
					return 7.5625f * t * t;
				if (t < 2f / 2.75f) {
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + 0.75f;
				}
				if (t < 2.5f / 2.75f) {
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + 0.9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			case EaseType.EaseOutElastic:
				if (t <= 0f || t >= 1f)
					return t <= 0f ? 0f : 1f;
				const float p = 0.3f;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4f) * (2 * Math.PI) / p) + 1);
			default:
				return t;
			}
		}
	}
}

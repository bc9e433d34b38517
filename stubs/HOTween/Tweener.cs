// Stand-in for HOTween's tween objects (IHOTweenComponent, Tweener), for running the game off-engine.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public interface IHOTweenComponent
	{
	}

	// Drives the named fields/properties of its target by reflection, one Step per frame.
	public class Tweener : IHOTweenComponent
	{
		readonly object _target;
		readonly float duration;
		readonly TweenParms parms;
		float delayLeft;
		float elapsed;
		bool started;
		internal bool completed;
		internal bool killed;
		MemberInfo[] members;
		object[] startValues;
		object[] endValues;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			_target = target;
			this.duration = duration;
			this.parms = parms;
			delayLeft = parms.delay;
		}

		public object target {
			get { return _target; }
		}

		internal bool TargetDestroyed {
			get {
				UnityEngine.Object o = _target as UnityEngine.Object;
				return (object)o != null && o == null;
			}
		}

		public void Kill()
		{
			if (killed)
				return;
			killed = true;
			HOTween.Remove(this);
		}

		internal void Step(float dt)
		{
			if (completed)
				return;
			if (!started) {
				delayLeft -= dt;
				if (delayLeft > 0f)
					return;
				dt = -delayLeft;
				Begin();
				if (killed)
					return;
			}
			elapsed += dt;
			if (elapsed >= duration) {
				Finish();
				return;
			}
			float f = HOTween.Ease(parms.ease, elapsed / duration);
			for (int i = 0; i < members.Length; i++)
				SetValue(members[i], Lerp(startValues[i], endValues[i], f));
		}

		// Sets the end values, fires OnComplete and, with AutoKill, removes the tween.
		internal void Finish()
		{
			if (!started) {
				Begin();
				if (killed)
					return;
			}
			for (int i = 0; i < members.Length; i++)
				SetValue(members[i], endValues[i]);
			completed = true;
			if (parms.onComplete != null)
				parms.onComplete();
			if (parms.onCompleteWParms != null)
				parms.onCompleteWParms(new TweenEvent(this));
			if (parms.autoKill)
				Kill();
		}

		// Start values are read when the tween starts (after its delay).
		void Begin()
		{
			started = true;
			int n = parms.props.Count;
			members = new MemberInfo[n];
			startValues = new object[n];
			endValues = new object[n];
			for (int i = 0; i < n; i++) {
				TweenParms.PropEntry p = parms.props[i];
				members[i] = FindMember(_target.GetType(), p.name);
				object start = GetValue(members[i]);
				object end = start is float ? Convert.ToSingle(p.value) : p.value;
				startValues[i] = start;
				endValues[i] = p.relative ? Lerp(start, end, 1f, true) : end;
			}
			if (parms.onStart != null)
				parms.onStart();
		}

		static MemberInfo FindMember(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType) {
				PropertyInfo prop = t.GetProperty(name, flags);
				if (prop != null)
					return prop;
				FieldInfo field = t.GetField(name, flags);
				if (field != null)
					return field;
			}
			throw new ArgumentException("HOTween: " + type.Name + " has no field or property " + name);
		}

		object GetValue(MemberInfo m)
		{
			PropertyInfo prop = m as PropertyInfo;
			return prop != null ? prop.GetValue(_target, null) : ((FieldInfo)m).GetValue(_target);
		}

		void SetValue(MemberInfo m, object value)
		{
			PropertyInfo prop = m as PropertyInfo;
			if (prop != null)
				prop.SetValue(_target, value, null);
			else
				((FieldInfo)m).SetValue(_target, value);
		}

		// a + (b - a) * f, or a + b * f when add is set (relative end values).
		static object Lerp(object a, object b, float f, bool add = false)
		{
			// In this stub only float and Vector3 values can be tweened, and any other type throws
			// NotSupportedException, unlike HOTween, whose plugins also tween types such as Color,
			// Vector2, Quaternion and int.
			if (a is float) {
				float fa = (float)a, fb = (float)b;
				return fa + (add ? fb : fb - fa) * f;
			}
			if (a is Vector3) {
				Vector3 va = (Vector3)a, vb = (Vector3)b;
				return va + (add ? vb : vb - va) * f;
			}
			throw new NotSupportedException("HOTween: cannot tween a " + a.GetType().Name);
		}
	}
}

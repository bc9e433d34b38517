// Stand-in for UnityEngine's Behaviour and MonoBehaviour (engine API), for running the game off-engine.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledState = true;
		internal bool awoken, enableSent, started;

		// OnEnable/OnDisable follow the flag while the object is active.
		public bool enabled
		{
			get { return enabledState; }
			set
			{
				if (enabledState == value) return;
				enabledState = value;
				if (!awoken || destroyed || !owner.activeInHierarchy) return;
				if (value) EngineHost.Enable(this);
				else EngineHost.Disable(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }

		public void StopAllCoroutines() { Coroutine.StopAll(this); }

		public static void print(object message) { Debug.Log(message); }
	}
}

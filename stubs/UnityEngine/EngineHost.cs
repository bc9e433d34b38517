// Host-side driver of the engine stand-in (not an engine API): scenes, resources, the frame loop and reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float TimeStep = 1f / 30f;

		// Raised by Reset after the engine state is cleared; other stand-ins clear theirs here.
		public static event Action Resetting;
		// Raised each frame after Update (tweens step here).
		public static event Action AfterUpdate;
		// Raised with the scene name after a scene (also additive) was built.
		public static event Action<string> SceneLoaded;

		// The last exception a game callback threw (the engine logs it and goes on).
		public static Exception LastException { get; private set; }

		static string dataPath;

		public static string PersistentDataPath
		{
			get
			{
				if (dataPath == null) dataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set
			{
				dataPath = value;
				PlayerPrefs.Unload();
			}
		}

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingAdditive = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly List<Behaviour> pendingWake = new List<Behaviour>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static string pendingLevel;
		static int building;
		internal static bool beforeEndOfFrame;

		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneNames.Add(name);
			scenes[name] = build;
		}

		// A GameObject registered here becomes a prefab (see Prefab).
		public static void RegisterResource(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null) Prefab(go);
			resources[path] = asset;
		}

		// Turns a root GameObject into a prefab asset: out of the scene, never active, cloned by Instantiate.
		// Create it, call this, then add children and components (Awake does not run on assets).
		public static GameObject Prefab(GameObject go)
		{
			ChangeActivity(go.transform, delegate { go.isAsset = true; });
			foreach (GameObject g in Subtree(go)) gameObjects.Remove(g);
			return go;
		}

		internal static Object LoadResource(string path)
		{
			Object o;
			return resources.TryGetValue(path, out o) ? o : null;
		}

		public static void Frame()
		{
			beforeEndOfFrame = true;
			Time.Advance(TimeStep);
			List<Behaviour> live = new List<Behaviour>();
			foreach (GameObject go in gameObjects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
					{
						Behaviour b = c as Behaviour;
						if (b != null && b.awoken && b.enabledState) live.Add(b);
					}
			foreach (Behaviour b in live)
			{
				if (b.started || !Runs(b)) continue;
				b.started = true;
				object r;
				Call(b, "Start", null, out r);
				System.Collections.IEnumerator e = r as System.Collections.IEnumerator;
				if (e != null) Coroutine.Start(b, e);
			}
			Each(live, "FixedUpdate");
			Physics.Simulate(Time.fixedDeltaTime);
			Each(live, "Update");
			if (AfterUpdate != null)
			{
				try { AfterUpdate(); }
				catch (Exception e) { LogException(e); }
			}
			Coroutine.Resume(false);
			Each(live, "LateUpdate");
			beforeEndOfFrame = false;
			Coroutine.Resume(true);
			ProcessDestroys();
			ProcessLoads();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static void RunSeconds(float s)
		{
			RunFrames((int)Math.Ceiling(s / TimeStep - 1e-4));
		}

		// Runs frames until cond holds (checked before each frame) or maxSeconds of frames have run.
		public static bool RunUntil(Func<bool> cond, float maxSeconds)
		{
			int max = (int)Math.Ceiling(maxSeconds / TimeStep - 1e-4);
			for (int i = 0; i < max; i++)
			{
				if (cond()) return true;
				Frame();
			}
			return cond();
		}

		// Destroys every object now (OnDisable/OnDestroy are sent), clears scenes, resources, PlayerPrefs
		// memory (the file is read again on next use) and time, then raises Resetting.
		public static void Reset()
		{
			building = 0;
			foreach (GameObject go in gameObjects.ToArray())
				if (go.transform.parentTransform == null) DestroyNow(go);
			gameObjects.Clear();
			pendingDestroys.Clear();
			pendingAdditive.Clear();
			pendingWake.Clear();
			Coroutine.running.Clear();
			pendingLevel = null;
			scenes.Clear();
			sceneNames.Clear();
			resources.Clear();
			PlayerPrefs.Unload();
			Time.Clear();
			Application.loadedLevelName = "";
			LastException = null;
			Screen.width = 1024;
			Screen.height = 768;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			if (Resetting != null) Resetting();
		}

		static bool Runs(Behaviour b) { return !b.destroyed && b.enabledState && b.owner.activeInHierarchy; }

		static void Each(List<Behaviour> live, string message)
		{
			foreach (Behaviour b in live)
				if (b.started && Runs(b)) Call(b, message, null);
		}

		internal static void LogException(Exception e)
		{
			LastException = e;
			Debug.LogError(e);
		}

		internal static bool Call(Component target, string name, object arg)
		{
			object result;
			return Call(target, name, arg, out result);
		}

		// Invokes the most derived method of that name (any access, no or one parameter).
		internal static bool Call(Component target, string name, object arg, out object result)
		{
			result = null;
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { arg != null || !pt.IsValueType ? arg : Activator.CreateInstance(pt) };
			}
			try { result = m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
			return true;
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(flags))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		internal static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(go.transform, list);
			return list;
		}

		static void AddSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.owner);
			foreach (Transform child in t.children) AddSubtree(child, list);
		}

		// Applies a change that may (de)activate objects below t, then sends Awake/OnEnable or OnDisable.
		internal static void ChangeActivity(Transform t, Action change)
		{
			List<GameObject> tree = Subtree(t.owner);
			bool[] before = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
			change();
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject g = tree[i];
				bool now = g.activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in g.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed) continue;
					if (!now)
					{
						Disable(b);
						Coroutine.StopAll(b);
					}
					else if (g.activeInHierarchy) Wake(b);
				}
			}
		}

		// Awake once, then OnEnable if enabled; deferred while a scene is being built.
		internal static void Wake(Behaviour b)
		{
			if (building > 0)
			{
				pendingWake.Add(b);
				return;
			}
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null);
			}
			if (b.enabledState && !b.destroyed && b.owner.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.enableSent) return;
			b.enableSent = true;
			Call(b, "OnEnable", null);
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.enableSent) return;
			b.enableSent = false;
			Call(b, "OnDisable", null);
		}

		// Runs a scene builder; Awake/OnEnable of what it creates run after it returns, as the engine
		// sets up all of a scene's fields before waking it.
		static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building > 0) return;
			Behaviour[] wake = pendingWake.ToArray();
			pendingWake.Clear();
			foreach (Behaviour b in wake)
				if (!b.destroyed && b.owner.activeInHierarchy) Wake(b);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.exactTime + t));
		}

		static void ProcessDestroys()
		{
			for (;;)
			{
				int i = pendingDestroys.FindIndex(p => p.Value <= Time.exactTime + 1e-6);
				if (i < 0) return;
				Object o = pendingDestroys[i].Key;
				pendingDestroys.RemoveAt(i);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (go != null)
			{
				List<GameObject> tree = Subtree(go);
				foreach (GameObject g in tree)
					if (g.activeInHierarchy)
						foreach (Component x in g.components.ToArray())
							if (x is Behaviour) Disable((Behaviour)x);
				foreach (GameObject g in tree)
					foreach (Component x in g.components.ToArray())
						if (x is Behaviour) Ending((Behaviour)x);
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					foreach (Component x in g.components) x.destroyed = true;
					gameObjects.Remove(g);
				}
			}
			else if (c != null)
			{
				if (c is Transform) return;
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					if (c.owner.activeInHierarchy) Disable(b);
					Ending(b);
				}
				c.owner.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void Ending(Behaviour b)
		{
			Coroutine.StopAll(b);
			if (b.awoken) Call(b, "OnDestroy", null);
		}

		internal static void RequestLoad(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
				return;
			}
			pendingLevel = name;
		}

		internal static AsyncOperation RequestAdditive(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			pendingAdditive.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		// End of frame: a LoadLevel destroys what is not kept, builds the scene and sends OnLevelWasLoaded;
		// additive loads only build.
		static void ProcessLoads()
		{
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in gameObjects.ToArray())
					if (!go.destroyed && go.transform.parentTransform == null && !go.keptOnLoad) DestroyNow(go);
				pendingDestroys.RemoveAll(p => p.Key.destroyed);
				Application.loadedLevelName = level;
				Build(scenes[level]);
				if (SceneLoaded != null) SceneLoaded(level);
				int index = sceneNames.IndexOf(level);
				foreach (GameObject go in gameObjects.ToArray())
					if (go.activeInHierarchy)
						foreach (Component c in go.components.ToArray())
							if (c is Behaviour && !c.destroyed) Call(c, "OnLevelWasLoaded", index);
			}
			KeyValuePair<string, AsyncOperation>[] additive = pendingAdditive.ToArray();
			pendingAdditive.Clear();
			foreach (KeyValuePair<string, AsyncOperation> load in additive)
			{
				Build(scenes[load.Key]);
				load.Value.done = true;
				if (SceneLoaded != null) SceneLoaded(load.Key);
			}
		}
	}
}

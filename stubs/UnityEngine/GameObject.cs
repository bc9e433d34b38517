// Stand-in for UnityEngine's GameObject (engine API), for running the game off-engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeState = true;
		internal bool keptOnLoad;
		// Prefabs and loaded resources: never active, not in the scene registry, cloned by Instantiate.
		internal bool isAsset;
		readonly Transform ownTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			EngineHost.gameObjects.Add(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored as the tag in this stub, while Unity rejects a tag that is not
		/// defined in its tag manager.
		/// </summary>
		public string tag { get; set; }
		/// <summary>
		/// Any int is kept in this stub, while Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public bool activeSelf { get { return activeState; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeState) return false;
				Transform p = ownTransform.parentTransform;
				return p == null ? !isAsset : p.owner.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeState == value) return;
			EngineHost.ChangeActivity(ownTransform, delegate { activeState = value; });
		}

		/// <summary>
		/// A tag that is not defined just gives false in this stub, while Unity reports an error
		/// for it.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Adds [RequireComponent] types first; Awake/OnEnable run now if the object is active.
		internal Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (!r.type.IsAbstract && GetComponent(r.type) == null) AddComponent(r.type);
			Component c = AddComponentRaw(componentType);
			Behaviour b = c as Behaviour;
			if (b != null && activeInHierarchy) EngineHost.Wake(b);
			return c;
		}

		internal Component AddComponentRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			return c;
		}

		// Matches base classes and interfaces.
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		// This object and its active descendants, depth first.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(ownTransform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found) where T : Component
		{
			if (!t.owner.activeInHierarchy) return;
			foreach (Component c in t.owner.components)
			{
				T x = c as T;
				if (x != null) found.Add(x);
			}
			foreach (Transform child in t.children) Collect(child, found);
		}

		// "name", "a/b" (b under a parent named a, anywhere) or "/a/b" (a is a root); active objects only.
		public static GameObject Find(string name)
		{
			bool absolute = name.StartsWith("/");
			string[] parts = (absolute ? name.Substring(1) : name).Split('/');
			foreach (GameObject go in EngineHost.gameObjects)
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.ownTransform;
				int i = parts.Length - 1;
				while (i > 0 && t.parentTransform != null && t.parentTransform.owner.name == parts[i - 1])
				{
					t = t.parentTransform;
					i--;
				}
				if (i == 0 && (!absolute || t.parentTransform == null)) return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined just gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.gameObjects)
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// Calls the method on every behaviour of this (active) object.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is Behaviour && !c.destroyed && EngineHost.Call(c, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
		}
	}
}

// Stand-in for UnityEngine's Object (engine API), for running the game off-engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		// Set when a Destroy takes effect; from then on the object compares equal to null.
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return (object)a == (object)b;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o)
		{
			if (o != null && !(o is Object)) return false;
			return this == (Object)o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			EngineHost.QueueDestroy(obj, t);
		}

		// Keeps the object's root GameObject across Application.LoadLevel.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null) go = c.gameObject;
			if (go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		// Active scene objects only; the array's element type is the requested type.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.gameObjects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			Component c = original as Component;
			if (c != null) go = c.gameObject;
			// A null original fails here with a NullReferenceException, where Unity throws an
			// ArgumentException, and other objects become a shallow copy that keeps its name,
			// where Unity adds "(Clone)".
			if (go == null) return (Object)original.MemberwiseClone();
			return Clone(go, c, go.transform.position, go.transform.rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = original as GameObject;
			Component c = original as Component;
			if (c != null) go = c.gameObject;
			// An original that is neither a GameObject nor a component fails inside Clone with a
			// NullReferenceException, while Unity's overload copies such objects too.
			return Clone(go, c, position, rotation);
		}

		// Copies the hierarchy inactive, copies component fields (references into the copied
		// hierarchy point at the copies), then activates it so Awake/OnEnable run on the clones.
		static Object Clone(GameObject original, Component wanted, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(original, map, true);
			root.name = original.name + "(Clone)";
			Transform t = root.transform;
			t.localPosition = position;
			t.localRotation = rotation;
			t.localScale = original.transform.localScale;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			}
			root.SetActive(original.activeSelf);
			return wanted != null ? map[wanted] : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, bool isRoot)
		{
			GameObject go = new GameObject(src.name);
			go.activeState = isRoot ? false : src.activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			if (!isRoot)
			{
				go.transform.localPosition = src.transform.localPosition;
				go.transform.localRotation = src.transform.localRotation;
				go.transform.localScale = src.transform.localScale;
			}
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component copy = go.AddComponentRaw(c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)copy).enabledState = b.enabledState;
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, map, false).transform.AttachTo(go.transform);
			return go;
		}

		// Game scripts: Unity's serialized fields (public, not delegates). Stand-in types: all their
		// state except private helper collections, which keep the copy's own.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Assembly stubs = typeof(Object).Assembly;
			for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					bool stub = type.Assembly == stubs;
					// Private game-script fields marked SerializeField are skipped here, though
					// Unity copies them on Instantiate, and public fields of types Unity does not
					// serialize, such as dictionaries, end up shared with the original.
					if (!stub && !f.IsPublic) continue;
					object v = f.GetValue(from);
					if (stub && !f.IsPublic && v != null && !f.FieldType.IsValueType && !(v is string) && !(v is Object) && !(v is Array) && !IsList(v))
						continue;
					f.SetValue(to, CopyValue(v, map));
				}
			}
		}

		static bool IsList(object v)
		{
			return v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (o != null) return map.TryGetValue(o, out o) ? o : v;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				if (a.Rank == 1)
					for (int i = 0; i < a.Length; i++) a.SetValue(CopyElement(a.GetValue(i), map), i);
				return a;
			}
			if (v != null && IsList(v))
			{
				IList list = (IList)Activator.CreateInstance(v.GetType(), v);
				for (int i = 0; i < list.Count; i++) list[i] = CopyElement(list[i], map);
				return list;
			}
			return v;
		}

		static object CopyElement(object e, Dictionary<Object, Object> map)
		{
			Object o = e as Object;
			return o != null && map.TryGetValue(o, out o) ? o : e;
		}
	}
}

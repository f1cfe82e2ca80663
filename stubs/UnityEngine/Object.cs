// Stand-in for Unity's engine: Object, with Unity's null rule, cloning, destruction and scene look-ups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static GameObject OwnerOf(Object o) { return o as GameObject ?? (o as Component)?.gameObject; }

		// Deep-clones the hierarchy of a GameObject (or of a component's object) and re-points inner references.
		public static Object Instantiate(Object original)
		{
			// Only GameObjects and components have an owner here, so any other Object gives null
			// and no clone can be made, whereas Unity's Instantiate also clones assets such as
			// materials.
			GameObject src = OwnerOf(original);
			var map = new Dictionary<Object, Object>();
			var pairs = new List<Component[]>();
			bool outer = Engine.holdAwake == 0;
			GameObject root;
			Engine.holdAwake++;
			try {
				root = CloneTree(src, null, map, pairs);
				root.name = src.name + "(Clone)";
				foreach (var p in pairs) CopyFields(p[0], p[1], map);
				foreach (var p in pairs) Engine.Added(p[1]);
			} finally { Engine.holdAwake--; }
			if (outer) Engine.AwakeTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component[]> pairs)
		{
			var go = new GameObject(src.name);
			go.active = src.active;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyFrom(src.transform, parent);
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType());
				go.Attach(copy);
				map[c] = copy;
				pairs.Add(new[] { c, copy });
			}
			foreach (Transform child in src.transform) CloneTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			// Every instance field of the script's own classes is copied, private non-serialized
			// ones included, whereas Unity copies only serialized fields; fields declared on
			// MonoBehaviour are skipped and Component's are never reached.
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
				if (t != typeof(MonoBehaviour))
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o;
			if (v is Object u) return map.TryGetValue(u, out o) ? o : v;
			if (v is Array a) {
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList l && v.GetType().IsGenericType) {
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) copy.Add(Remap(e, map));
				return copy;
			}
			if (v is IDictionary d) {
				var copy = (IDictionary)Activator.CreateInstance(v.GetType());
				foreach (DictionaryEntry e in d) copy[Remap(e.Key, map)] = Remap(e.Value, map);
				return copy;
			}
			return v;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (obj) Engine.toDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			OwnerOf(target).transform.root.gameObject.keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Scene objects on active GameObjects, DontDestroyOnLoad ones included; never prefabs.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.objects) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}
}

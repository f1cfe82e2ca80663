// Stand-in for Unity's engine: GameObject (components, activity, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, inert, keep;
		readonly Transform trans;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			inert = Engine.prefabDepth > 0;
			trans = new Transform();
			Attach(trans);
			if (!inert) Engine.objects.Add(this);
		}

		public Transform transform { get { return trans; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
			if (value && Engine.holdAwake == 0) Engine.AwakeTree(this);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			var c = (T)Activator.CreateInstance(typeof(T));
			Attach(c);
			Engine.Added(c);
			if (!inert && Engine.holdAwake == 0 && activeInHierarchy) Engine.Awake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// Active scene objects only, by name.
		public static GameObject Find(string name)
		{
			// A name with '/' is compared whole here, while Unity reads it as a path through the
			// hierarchy.
			foreach (GameObject go in Engine.objects) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		// Calls methodName (0 or 1 parameter, any access, inherited too) on every script of this active object.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray()) {
					if (!(c is MonoBehaviour)) continue;
					MethodInfo m = (value != null ? Engine.FindMethod(c.GetType(), methodName, 1) : null)
						?? Engine.FindMethod(c.GetType(), methodName, 0) ?? Engine.FindMethod(c.GetType(), methodName, 1);
					if (m == null) continue;
					received = true;
					object[] args = null;
					if (m.GetParameters().Length == 1) {
						Type p = m.GetParameters()[0].ParameterType;
						object v = value;
						if (v != null && !p.IsInstanceOfType(v) && v is IConvertible) v = Convert.ChangeType(v, p, CultureInfo.InvariantCulture);
						args = new[] { v };
					}
					Engine.Call(c, m, args);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
	}
}

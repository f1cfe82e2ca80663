// Stand-in for the Android plug-in's singleton base and its event dispatcher (UnionAssets.FLE).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public readonly string name;
		public readonly object data;

		public CEvent(string name, object data) { this.name = name; this.data = data; }
	}

	public class EventDispatcher : MonoBehaviour
	{
		Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		public void addEventListener(string name, Action listener) { add(name, listener); }
		public void addEventListener(string name, Action<CEvent> listener) { add(name, listener); }
		public void removeEventListener(string name, Action listener) { remove(name, listener); }
		public void removeEventListener(string name, Action<CEvent> listener) { remove(name, listener); }

		void add(string name, Delegate listener)
		{
			if (!listeners.ContainsKey(name)) listeners[name] = new List<Delegate>();
			listeners[name].Add(listener);
		}

		void remove(string name, Delegate listener)
		{
			if (listeners.ContainsKey(name)) listeners[name].Remove(listener);
		}

		public void dispatch(string name, object data = null)
		{
			if (!listeners.ContainsKey(name)) return;
			foreach (Delegate listener in listeners[name].ToArray())
			{
				if (listener is Action) ((Action)listener)();
				else ((Action<CEvent>)listener)(new CEvent(name, data));
			}
		}
	}
}

public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	static T _instance;

	/// <summary>The one T, made on first use and kept across scene loads.</summary>
	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null)
				{
					GameObject go = new GameObject();
					go.name = typeof(T).Name;
					_instance = go.AddComponent<T>();
					DontDestroyOnLoad(go);
				}
			}
			return _instance;
		}
	}
}

// Stand-in for Unity's engine: the player loop driven by the host (Engine.Step), prefabs, Time and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static readonly List<Timer> timers = new List<Timer>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int holdAwake, prefabDepth, frame;
		internal static double now;
		internal static string pendingLevel;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal sealed class Timer { public MonoBehaviour owner; public string method; public double due; public float rate; }

		// One frame of Time.deltaTime seconds.
		public static void Step()
		{
			frame++;
			now += Time.deltaTime;
			Time.time = (float)now;
			if (pendingLevel != null) LoadPending();
			for (bool any = true; any; ) {
				any = false;
				foreach (Behaviour b in behaviours.ToArray())
					if (!b.started && b.awoken && Runs(b)) { b.started = true; any = true; Run(b, "Start"); }
			}
			// FixedUpdate runs exactly once per Step, just before Update. Unity runs it zero or
			// more times a frame, depending on how much time has passed.
			foreach (Behaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Run(b, "FixedUpdate");
			foreach (Behaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Run(b, "Update");
			foreach (Timer t in timers.ToArray()) {
				if (!timers.Contains(t)) continue;
				if (t.owner == null) { timers.Remove(t); continue; }
				if (t.due > now + 1e-6) continue;
				if (t.rate > 0) t.due += t.rate; else timers.Remove(t);
				MethodInfo m = FindMethod(t.owner.GetType(), t.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
				else Call(t.owner, m, null);
			}
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) continue;
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if (c.Ready()) c.Advance();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Behaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Run(b, "LateUpdate");
			// Clips advance after LateUpdate here, so a clip's end events run after every
			// LateUpdate of that frame. Unity updates animation after coroutines and before
			// LateUpdate.
			foreach (Behaviour b in behaviours.ToArray()) if (b is Animation a && !a.destroyed) a.Advance(Time.deltaTime);
			while (toDestroy.Count > 0) {
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				if (o is GameObject go) DestroyNow(go); else if (o is Component c) DestroyNow(c);
			}
			Input.EndFrame();
		}

		// Steps until that much game time has passed.
		public static void Run(float seconds)
		{
			double end = now + seconds - 1e-6;
			while (now < end) Step();
		}

		static bool Runs(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static void LoadPending()
		{
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			Action build;
			if (!Application.scenes.TryGetValue(level, out build)) { Debug.LogError("Level '" + level + "' is not registered"); return; }
			Application.loadedLevelName = level;
			holdAwake++;
			try { build(); } finally { holdAwake--; }
			AwakePending();
		}

		internal static void Added(Component c)
		{
			if (c is Behaviour b && !c.gameObject.inert) behaviours.Add(b);
		}

		internal static void Awake(Component c)
		{
			c.awoken = true;
			if (c is MonoBehaviour) Run(c, "Awake");
		}

		// Awake for every script of an active scene object that has not had it yet, in creation order.
		internal static void AwakePending()
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Awake(b);
		}

		internal static void AwakeTree(GameObject go)
		{
			if (go.inert || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) if (!c.awoken && !c.destroyed) Awake(c);
			foreach (Transform t in go.transform) AwakeTree(t.gameObject);
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform t in go.transform) DestroyNow(t.gameObject);
			foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
			go.destroyed = go.transform.destroyed = true;
			go.transform.SetParent(null);
			objects.Remove(go);
		}

		static void DestroyNow(Component c)
		{
			if (c.destroyed) return;
			if (c is Transform) { Debug.LogError("Destroying the Transform component is not permitted"); return; }
			if (c.awoken) Run(c, "OnDestroy");
			c.destroyed = true;
			if (c is Behaviour b) behaviours.Remove(b);
			c.gameObject.components.Remove(c);
		}

		static void Run(Component c, string method)
		{
			MethodInfo m = FindMethod(c.GetType(), method, 0);
			if (m == null) return;
			object r = Call(c, m, null);
			if (r is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
		}

		internal static object Call(Component target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
			return null;
		}

		// A method of that name with that many parameters, any access, declared on the type or inherited.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) { found = m; break; }
			return methods[key] = found;
		}
	}

	// Inert GameObjects (no Awake, Start or Update; not found by Find) to be cloned with Object.Instantiate.
	public static class Prefab
	{
		public static GameObject Make(string name, Action<GameObject> build)
		{
			Engine.prefabDepth++;
			try {
				var go = new GameObject(name);
				build(go);
				return go;
			} finally { Engine.prefabDepth--; }
		}
	}

	public static class Time
	{
		/// <summary>
		/// This is fixed at 0.02 seconds, so each Step adds 0.02 seconds of game time and
		/// Engine.Run(1) takes 50 steps. Unity measures each frame's real duration.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float time { get; internal set; }
	}

	public static class Application
	{
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static readonly List<string> openedURLs = new List<string>();
		public static bool quitRequested;
		public static string loadedLevelName { get; internal set; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Carried out at the next Engine.Step.
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }

		public static void Quit()
		{
			// This only sets quitRequested and logs, whereas Unity's Application.Quit ends the
			// player.
			quitRequested = true;
			Debug.Log("Application.Quit");
		}

		public static void OpenURL(string url)
		{
			// The URL is only recorded and logged, whereas Unity opens it.
			openedURLs.Add(url);
			Debug.Log("Application.OpenURL " + url);
		}
	}
}

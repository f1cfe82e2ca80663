// Stand-in for Unity's engine: Component, Behaviour and the plain components (Rigidbody, colliders, Animation, AudioSource).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Animation animation { get { return gameObject.animation; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
	}

	// Plays the clips it was given (a length and the events sent to its object when the clip ends).
	public class Animation : Behaviour
	{
		sealed class Clip { public float length; public string[] events; }

		Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
		string playing;
		float elapsed;

		public void AddClip(string clip, float length, params string[] events)
		{
			clips[clip] = new Clip { length = length, events = events };
		}

		public bool Play(string clip)
		{
			if (!clips.ContainsKey(clip)) {
				Debug.LogWarning("The animation state " + clip + " could not be played on " + name);
				return false;
			}
			playing = clip;
			elapsed = 0;
			return true;
		}

		public void Stop() { playing = null; }

		internal void Advance(float dt)
		{
			if (playing == null || !enabled || !gameObject.activeInHierarchy) return;
			Clip c = clips[playing];
			elapsed += dt;
			if (elapsed < c.length - 1e-4f) return;
			playing = null;
			// Every event of the clip is sent when the clip ends, with no argument. Unity sends
			// each animation event at its own time in the clip, with any parameter set on it.
			foreach (string e in c.events) gameObject.SendMessage(e);
		}
	}

	// Silent: it only keeps what the game sets.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, mute;

		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}

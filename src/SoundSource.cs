using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The soundSource prefab's script: it keeps the game's clips, loaded by name from Resources/Sound,
/// and stays across scene loads as Vars.sound.
/// </summary>
public class SoundSource : MonoBehaviour {

	Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	void Awake () {
		Vars.sound = this;
		DontDestroyOnLoad(gameObject);
	}

	public AudioClip getSnd (string name) {
		if (!clips.ContainsKey(name)) {
			clips[name] = Resources.Load("Sound/" + name, typeof(AudioClip)) as AudioClip;
		}
		return clips[name];
	}
}

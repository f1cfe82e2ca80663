using UnityEngine;

/// <summary>
/// Plays effects and the looping music, silent while Vars.snd or Vars.bgm is 0.
/// </summary>
public class AudioManager : Singleton<AudioManager> {

	AudioSource effect;
	AudioSource music;

	void Awake () {
		effect = gameObject.AddComponent<AudioSource>();
		music = gameObject.AddComponent<AudioSource>();
		music.loop = true;
	}

	public void Play (AudioClip clip, float volume = 1f) {
		if (Vars.snd == 1) {
			effect.PlayOneShot(clip, volume);
		}
	}

	public void PlayMusic (AudioClip clip, float volume) {
		music.clip = clip;
		music.volume = volume;
		music.Play();
	}

	public void StopMusic () {
		music.Stop();
	}

	void Update () {
		music.mute = Vars.bgm == 0;
	}
}

using UnityEngine;

/// <summary>
/// Plays the short interface and game sounds, found by the name of their clip.
/// </summary>
public class SoundEffectPlayer : Singleton<SoundEffectPlayer, DontDestroyOnLoad>
{
	public enum Effect
	{
		debug
	}

	public AudioClip[] clips = new AudioClip[0];
	private AudioSource source;

	public void play(string clipName)
	{
		play(clipName, 1f);
	}

	public void play(Effect effect, float volume)
	{
		play(effect.ToString(), volume);
	}

	private void play(string clipName, float volume)
	{
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		foreach (AudioClip clip in clips)
		{
			if (clip.name == clipName)
			{
				source.PlayOneShot(clip, volume);
				return;
			}
		}
		Debug.LogWarning("Sound " + clipName + " is missing.");
	}
}

using UnityEngine;
using SwissArmyKnife;

/// <summary>
/// Plays the sounds, across level loads.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioManager : SingletonPersistent<AudioManager>
{
	public void Play(AudioClip clip)
	{
		GetComponent<AudioSource>().PlayOneShot(clip);
	}
}

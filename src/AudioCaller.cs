/*
 * Forwards a clip to the persistent AudioManager instance for playback.
 */
using UnityEngine;
using SwissArmyKnife;

public class AudioCaller : MonoBehaviour {

    public void Play(AudioClip clip)
    {
        SingletonPersistent<AudioManager>.Instance.Play(clip);
    }
    
}

/*
 * Sets up an AudioSource the same way as ButtonClickSound, routed to the mixer's first "SFX"
 * group, but attaches no listener, so playSound must be called from elsewhere to play the clip at
 * 0.8.
 */
using UnityEngine;
using UnityEngine.Audio;

public class GenericClickSound : MonoBehaviour {

    public AudioClip clip;

    private AudioSource source { get { return GetComponent<AudioSource>(); } }

    void Awake() {
        AudioMixer mixer = Resources.Load("MasterMixer") as AudioMixer;
        gameObject.AddComponent<AudioSource>();

        source.clip = clip;
        source.playOnAwake = false;
        source.loop = false;
        source.outputAudioMixerGroup = mixer.FindMatchingGroups("SFX")[0];
    }

    public void playSound() {
        source.PlayOneShot(clip, 0.8f);
    }

}

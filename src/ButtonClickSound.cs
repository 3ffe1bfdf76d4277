/*
 * Adds and configures an AudioSource routed to the first "SFX" group of the "MasterMixer"
 * resource, and hooks the sibling Button's click to play the clip at 0.8 volume.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class ButtonClickSound : MonoBehaviour {

    public AudioClip clip;

    /// <summary>
    /// Both properties call GetComponent on every access.
    /// </summary>
    private Button button { get { return GetComponent<Button>(); } }
    private AudioSource source { get { return GetComponent<AudioSource>(); } }

    void Awake() {
        AudioMixer mixer = Resources.Load("MasterMixer") as AudioMixer;
        gameObject.AddComponent<AudioSource>();

        source.clip = clip;
        source.playOnAwake = false;
        source.loop=false;
        source.outputAudioMixerGroup = mixer.FindMatchingGroups ("SFX")[0];

        button.onClick.AddListener ( () => { playSound (); } );

    }

    void playSound () {
        source.PlayOneShot (clip, 0.8f);

    }

}

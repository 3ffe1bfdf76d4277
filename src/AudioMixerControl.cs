/*
 * Restores the saved SFX and music volumes into the sliders and the mixer at start. Each setter
 * pushes a new value to the mixer's "SFXVol" or "BGMVol" parameter and saves it to PlayerPrefs at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class AudioMixerControl : MonoBehaviour {

    public AudioMixer mixer;
    public AudioSource sfxSource;
    public AudioClip clip;

    public Slider sfxSlider;
    public Slider bgmSlider;

    void Start() {

        // A missing saved key leaves that level at 0.
        float sfxVol = 0;
        float bgmVol = 0;

        if (PlayerPrefs.HasKey(PlayerPrefKeys.PLAYER_PREFS_SFX_VOL_KEY))
        {
            sfxVol = PlayerPrefs.GetFloat(PlayerPrefKeys.PLAYER_PREFS_SFX_VOL_KEY);
        }

        if (PlayerPrefs.HasKey(PlayerPrefKeys.PLAYER_PREFS_BGM_VOL_KEY))
        {
            bgmVol = PlayerPrefs.GetFloat(PlayerPrefKeys.PLAYER_PREFS_BGM_VOL_KEY);
        }

        sfxSlider.value = sfxVol;
        bgmSlider.value = bgmVol;

        mixer.SetFloat ("SFXVol", sfxVol);
        mixer.SetFloat ("BGMVol", bgmVol);
    }

    public void SetSFXLevel (float value) {
        mixer.SetFloat ("SFXVol", value);
        // Save writes immediately, so every slider change is persisted without waiting for the app
        // to quit.
        PlayerPrefs.SetFloat(PlayerPrefKeys.PLAYER_PREFS_SFX_VOL_KEY, value);
        PlayerPrefs.Save();
    }

    public void SetBGMLevel(float value)
    {
        mixer.SetFloat("BGMVol", value);
        PlayerPrefs.SetFloat(PlayerPrefKeys.PLAYER_PREFS_BGM_VOL_KEY, value);
        PlayerPrefs.Save();
    }


    public void playClip() {
        sfxSource.PlayOneShot (clip);
    }

}

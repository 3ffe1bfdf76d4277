/*
 * Plays background music and sound effects through three AudioSources taken from assigned objects:
 * one for music, one for fixed-pitch effects, and one whose pitch and volume are randomised per
 * shot. Awake must run before any play call, since it fetches the sources and fills the
 * key-to-clip map that play and playVary read. Most effect methods do nothing while
 * GameController.controller.demoMode is set, but play(key) and the gameover and winning music do
 * not check it. Collision and destroy sounds scale volume from impact speed or chain depth, and
 * bomb and earthquake sounds layer more clips as the connected-ball count grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {

    public GameObject bgmObj;
    public GameObject sfxObj;
    public GameObject sfxVaryPitchObj;

    public AudioClip[] bgmList;
    public AudioClip gameoverBGM;
    public AudioClip winningBGM;

    public AudioClip shootStandardSFX;
    public AudioClip shootPowerupSFX;
    public AudioClip swapBallSFX;
    public AudioClip chargeOnSFX;
    public AudioClip chargeOffSFX;

    public AudioClip ballCollideLightSFX;
    public AudioClip ballCollideHeavySFX;

    public AudioClip powerupCollideLightSFX;
    public AudioClip powerupCollideHeavySFX;

    public AudioClip ballDestroySFX;
    public AudioClip ballDestroyBombSFX;

    public AudioClip powerupDestroyWildCardSFX;
    public AudioClip specialDestroyBubbleSFX;
    public AudioClip specialDestroyCloudedSFX;
    public AudioClip specialDestroyEarthquake1SFX;
    public AudioClip specialDestroyEarthquake2SFX;
    public AudioClip specialDestroyEarthquake3SFX;

    public AudioClip bombDestroySmall1SFX;
    public AudioClip bombDestroyMed1SFX;
    public AudioClip bombDestroyMed2SFX;
    public AudioClip bombDestroyLarge1SFX;
    public AudioClip bombDestroyLarge2SFX;

    /// <summary>
    /// All three are fetched in Awake. The vary source is shared by collision sounds, destroy
    /// sounds and varied one-shots, so each of those overwrites its pitch.
    /// </summary>
    private AudioSource bgmSource;
    private AudioSource sfxSource;
    private AudioSource sfxVaryPitchSource;

    /// <summary>
    /// Only the five keys below are mapped, so a lookup with any other string finds nothing and
    /// plays no sound.
    /// </summary>
    private Dictionary<string, AudioClip> sfxMap = new Dictionary<string, AudioClip>();

    public static string SHOOT_STANDARD_SFX = "shootStandardSFX";
    public static string SHOOT_POWERUP_SFX = "shootPowerupSFX";
    public static string SWAP_BALL_SFX = "swapBallSFX";
    public static string CHARGE_ON_SFX = "chargeOnSFX";
    public static string CHARGE_OFF_SFX = "chargeOffSFX";

    private static float VOL_LOW_RANGE = 0.5F;
    private static float VOL_HIGH_RANGE = 1.0F;

    private static float PITCH_LOW_RANGE = 0.75F;
    private static float PITCH_HIGH_RANGE = 1.5F;

    /// <summary>
    /// Speeds below 0.3 are silent and speeds above 10 count as heavy impacts. In between, volume
    /// is speed times 0.5, so speed 4 gives 2.0.
    /// </summary>
    private static float SPEED_TO_VOL = 0.5F;
    private static float SPEED_SPLIT_THRESHOLD = 10.0F;
    private static float SPEED_TOO_SLOW_THRESHOLD = 0.3F;

    private bool audioPaused;


    void Awake() {
        bgmSource = bgmObj.GetComponent<AudioSource>();
        sfxSource = sfxObj.GetComponent<AudioSource>();
        sfxVaryPitchSource = sfxVaryPitchObj.GetComponent<AudioSource>();

        // Dictionary.Add throws on a repeated key, so the map is filled only once per instance,
        // here.
        buildSFXMap();
    }

    void buildSFXMap() {
        sfxMap.Add(SHOOT_STANDARD_SFX, shootStandardSFX);
        sfxMap.Add(SHOOT_POWERUP_SFX, shootPowerupSFX);
        sfxMap.Add(SWAP_BALL_SFX, swapBallSFX);
        sfxMap.Add(CHARGE_ON_SFX, chargeOnSFX);
        sfxMap.Add(CHARGE_OFF_SFX, chargeOffSFX);
    }

    /// <summary>
    /// idx indexes bgmList directly with no range check, so it must be below bgmList.Length. In
    /// demo mode the current music keeps playing.
    /// </summary>
    public void loadMusic(int idx) {
        if (!GameController.controller.demoMode)
        {
            bgmSource.clip = bgmList[idx];
            bgmSource.Play();
        }
    }

    /// <summary>
    /// Unlike loadMusic, this method and winning switch the music even in demo mode, replacing
    /// whatever clip was playing.
    /// </summary>
    public void gameover()
    {
        bgmSource.clip = gameoverBGM;
        bgmSource.Play();
    }

    public void winning()
    {
        bgmSource.clip = winningBGM;
        bgmSource.Play();
    }

    public void play(string key) {
        if (sfxMap.ContainsKey(key)) {
            playClipOnce(sfxMap[key], false);
        }
    }

    public void playVary(string key)
    {
        if (sfxMap.ContainsKey(key))
        {
            playClipOnce(sfxMap[key], true);
        }
    }

    public void playCollision(BallColour ballColour, float speed) {
        float vol = 1.0F;
        AudioClip clip = null;

        if (!GameController.controller.demoMode)
        {
            // While the vary source is still playing anything, new collision sounds are dropped
            // rather than layered.
            if (sfxVaryPitchSource.isPlaying)
            {
                // don't interrupt it
            }
            else
            {
                if (speed < SPEED_TOO_SLOW_THRESHOLD)
                {
                    clip = null;
                }
                else if (speed > SPEED_SPLIT_THRESHOLD)
                {
                    // Fast impacts ignore speed when setting volume and pick a random level
                    // instead, using the power-up heavy clip for special or power-up balls.
                    sfxVaryPitchSource.pitch = Random.Range(PITCH_LOW_RANGE, PITCH_HIGH_RANGE);
                    vol = Random.Range(VOL_LOW_RANGE, VOL_HIGH_RANGE);

                    if (ballColour.special || ballColour.powerup)
                    {
                        clip = powerupCollideHeavySFX;
                    }
                    else
                    {
                        clip = ballCollideHeavySFX;
                    }
                }
                else
                {
                    sfxVaryPitchSource.pitch = Random.Range(PITCH_LOW_RANGE, PITCH_HIGH_RANGE);
                    // Volume grows linearly with speed, so speed 1 gives 0.5 and speed 10 gives
                    // 5.0.
                    vol = (speed) * SPEED_TO_VOL;

                    if (ballColour.special || ballColour.powerup)
                    {
                        clip = powerupCollideLightSFX;
                    }
                    else
                    {
                        clip = ballCollideLightSFX;
                    }

                }

                if (clip != null)
                {
                    sfxVaryPitchSource.PlayOneShot(clip, vol);
                }
            }
        }
    }

    public void playDestroy(BallColour ballColour, int depth, bool killByBomb) {

        float vol = 1.0F;
        AudioClip clip = null;

        if (!GameController.controller.demoMode)
        {
            // Bomb kills take precedence over the ball's own colour, so a special or power-up ball
            // killed by a bomb still plays the bomb clip.
            if (killByBomb)
            {
                sfxVaryPitchSource.pitch = Random.Range(PITCH_LOW_RANGE, PITCH_HIGH_RANGE);
                // Volume falls by 0.05 per level of depth up to 10, then by 0.01 per level, so
                // depth 10 gives 0.3 but depth 11 gives 0.69.
                if (depth <= 10)
                {
                    vol = 0.8F - 0.05f * depth;
                }
                else
                {
                    vol = 0.8F - 0.01f * depth;
                }

                clip = ballDestroyBombSFX;

            }
            else if (ballColour.special)
            {
                // Special balls other than bubble and clouded, and power-ups other than rainbow
                // and twin, leave clip null and play nothing. These branches don't set pitch, so
                // they use whatever pitch the vary source last had.
                if (BallColour.SpecialBubble.Equals(ballColour))
                {
                    clip = specialDestroyBubbleSFX;
                }
                else if (BallColour.SpecialClouded.Equals(ballColour))
                {
                    clip = specialDestroyCloudedSFX;
                }
            }
            else if (ballColour.powerup)
            {
                if (BallColour.PowerupRainbow.Equals(ballColour) ||
                    BallColour.PowerupTwin.Equals(ballColour))
                {
                    clip = powerupDestroyWildCardSFX;
                }
            }
            else
            {
                sfxVaryPitchSource.pitch = Random.Range(PITCH_LOW_RANGE, PITCH_HIGH_RANGE);
                // Plain balls follow the same depth curve from a start of 1.0, so depth 4 gives
                // 0.8 and depth 20 also gives 0.8.
                if (depth <= 10)
                {
                    vol = 1.0F - 0.05f * depth;
                }
                else
                {
                    vol = 1.0F - 0.01f * depth;
                }

                clip = ballDestroySFX;
            }

            if (clip != null)
            {
                sfxVaryPitchSource.PlayOneShot(clip, vol);
            }
        }
    }

    public void playBombDestroy(int connectedBallsCount)
    {
        if (!GameController.controller.demoMode)
        {
            // Up to 5 balls plays one fixed-pitch clip, 6 to 10 plays two clips, and above 10
            // plays two larger clips. The second clip of each pair goes through the varied path.
            if (connectedBallsCount <= 5)
            {
                // play 1
                playClipOnce(bombDestroySmall1SFX, false);
            }
            else if (connectedBallsCount <= 10)
            {
                // play 2
                playClipOnce(bombDestroyMed1SFX, false);
                playClipOnce(bombDestroyMed2SFX, true);
            }
            else
            {
                // play 3
                playClipOnce(bombDestroyLarge1SFX, false);
                playClipOnce(bombDestroyLarge2SFX, true);
            }
        }
    }

    public void playEarthquakeDestroy(int connectedBallsCount)
    {
        if (!GameController.controller.demoMode)
        {
            // Each repeated clip runs in its own coroutine, so the clips of one tier play at the
            // same time. The middle tier here ends below 10, while playBombDestroy's includes 10,
            // so a count of 10 gets the largest earthquake tier.
            if (connectedBallsCount <= 5)
            {
                // total 2, play 1 twice
                StartCoroutine(playClipCoroutine(sfxSource, specialDestroyEarthquake3SFX, 2, 0.75f));
            }
            else if (connectedBallsCount < 10)
            {
                // total 7, play 1 3 times, play 2 4 times
                StartCoroutine(playClipCoroutine(sfxSource, specialDestroyEarthquake3SFX, 3, 0.4f));
                StartCoroutine(playClipCoroutine(sfxSource, specialDestroyEarthquake2SFX, 4, 0.3f));

            }
            else {
                // total 9, play 1 4 times, play 2 3 times, play 3 2 times
                StartCoroutine(playClipCoroutine(sfxSource, specialDestroyEarthquake3SFX, 4, 0.6f));
                StartCoroutine(playClipCoroutine(sfxSource, specialDestroyEarthquake2SFX, 3, 0.4f));
                StartCoroutine(playClipCoroutine(sfxSource, specialDestroyEarthquake1SFX, 2, 0.8f));
            }
        }
    }

    /// <summary>
    /// Waits interval after every play, including the last one, and a times value of zero or less
    /// plays nothing. The coroutine stops if this component's object is disabled or destroyed.
    /// </summary>
    IEnumerator playClipCoroutine(AudioSource source, AudioClip clip, int times, float interval)  {

        for (int i = 1; i <= times; i++) {
            source.PlayOneShot(clip);
            yield return new WaitForSeconds(interval);
        }

    }

    /// <summary>
    /// Varied shots are skipped in demo mode, but fixed-pitch shots on sfxSource always play.
    /// </summary>
    void playClipOnce(AudioClip clip, bool vary) {

        if (vary) {
            if (!GameController.controller.demoMode)
            {
                float vol = Random.Range(VOL_LOW_RANGE, VOL_HIGH_RANGE);
                sfxVaryPitchSource.pitch = Random.Range(PITCH_LOW_RANGE, PITCH_HIGH_RANGE);
                sfxVaryPitchSource.PlayOneShot(clip, vol);
            }
        }
        else {
            sfxSource.PlayOneShot(clip);
        }
    }

}

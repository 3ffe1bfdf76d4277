using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// caution: there are quite a bit of customization made to this script.
/// 
/// take a note on:
/// 1) rotation origin (set in Awake)
/// 2) how much camera tilt (in FixedUpdate)
/// 3) speed control
/// 4) how the setting is loaded on toggle (statup can't trigger)
/// 
/// </summary>
public class CameraTiltController : MonoBehaviour
{
    /// <summary>
    /// Acts on every tilt camera, since it is static.
    /// </summary>
    public static float speed = 0.5f; // EDIT ME IF YOU WANT

    public bool tiltAvailable;
    public Toggle camTiltToggle;

    private Quaternion rotationOrigin;
    private bool userPrefCameraTilt;

    /// <summary>
    /// Setting isOn may fire the toggle's change event, which calls SetCameraTilt and saves the
    /// same value again.
    /// </summary>
    void Start()
    {
        // default camera tilt ON
        userPrefCameraTilt = true;

        if (PlayerPrefs.HasKey(PlayerPrefKeys.PLAYER_PREFS_CAMERA_TILT_KEY) == true)
        {
            userPrefCameraTilt = PlayerPrefs.GetInt(PlayerPrefKeys.PLAYER_PREFS_CAMERA_TILT_KEY) > 0;
        }

        // update toggle from saved setting
        camTiltToggle.isOn  = userPrefCameraTilt;
    }

    /// <summary>
    /// The starting rotation is captured before any tilt so it is always added on top of the same
    /// origin.
    /// </summary>
    void Awake()
    {
        rotationOrigin = gameObject.transform.rotation;
    }

    void FixedUpdate()
    {
        if (tiltAvailable && userPrefCameraTilt)
        {
            float speedX = Input.acceleration.x;
            float speedY = Input.acceleration.y;

            // Acceleration is added straight onto the quaternion components with no
            // re-normalising, which only works because the offsets stay small.
            Quaternion newRotation = new Quaternion(rotationOrigin.x, rotationOrigin.y, rotationOrigin.z, rotationOrigin.w);

            float speedMultiplier = Time.deltaTime * speed;

            // An axis is skipped for any frame where its offset would reach 0.9.
            if (Mathf.Abs(speedX * speedMultiplier) < 0.9f)
            {
                newRotation.z += speedX * speedMultiplier * -1;
            }


            if (Mathf.Abs(speedY * speedMultiplier) < 0.9f)
            {
                newRotation.x += speedY * speedMultiplier;
            }

            gameObject.transform.rotation = newRotation;
        }
    }

    public void SetCameraTilt(bool value)
    {
        if (value == false)
        {
            // user just turn OFF the setting, then we will reset rotation to original
            gameObject.transform.rotation = rotationOrigin;
        }

        userPrefCameraTilt = value;
        PlayerPrefs.SetInt(PlayerPrefKeys.PLAYER_PREFS_CAMERA_TILT_KEY, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}

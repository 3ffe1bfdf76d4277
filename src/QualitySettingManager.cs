/*
 * Applies the low quality and save battery settings at start up and whenever the toggles change
 * them. Awake prefers the user's stored quality choice, then a stored system choice, and if
 * neither exists attaches an FPSChecker so checkAndUpdateSetting can store a system choice from
 * the measured frame rate. The one-argument update methods also write the user's choice to
 * PlayerPrefs, while Awake passes false when reapplying a stored value, so only a missing battery
 * pref gets written, defaulting to on.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualitySettingManager : MonoBehaviour {

	public GameObject mainLight;

	public Toggle qualitytoggle;
	public Toggle saveBatteryToggle;
	public Toggle camTiltToggle;

	private bool determineQuality;
	private FPSChecker fpsChecker;

	void Awake () {
		bool reduceQuality = false;

		if (PlayerPrefs.HasKey (PlayerPrefKeys.PLAYER_PREFS_USER_LOW_QUALITY_SETTING_KEY)) {
			reduceQuality = PlayerPrefs.GetInt (PlayerPrefKeys.PLAYER_PREFS_USER_LOW_QUALITY_SETTING_KEY) > 0;
		} else if (PlayerPrefs.HasKey (PlayerPrefKeys.PLAYER_PREFS_SYS_LOW_QUALITY_SETTING_KEY)) {
			reduceQuality = PlayerPrefs.GetInt (PlayerPrefKeys.PLAYER_PREFS_SYS_LOW_QUALITY_SETTING_KEY) > 0;
		} else {
			// Quality stays full for now; checkAndUpdateSetting only stores the measured result,
			// which takes effect when Awake next reads the system key.
			this.determineQuality = true;
			this.fpsChecker = this.gameObject.AddComponent<FPSChecker>();
		}
		this.qualitytoggle.isOn = reduceQuality;
		this.updateQualitySetting (reduceQuality, false);

		if (PlayerPrefs.HasKey (PlayerPrefKeys.PLAYER_PREFS_SAVE_BATTERY_SETTING_KEY)) {
			bool saveBattery = PlayerPrefs.GetInt (PlayerPrefKeys.PLAYER_PREFS_SAVE_BATTERY_SETTING_KEY) > 0;
			this.updateSaveBatterySetting (saveBattery, false);
			this.saveBatteryToggle.isOn = saveBattery;
		} else {
			this.updateSaveBatterySetting(true, true);
			this.saveBatteryToggle.isOn = true;
		}
	}

	public void checkAndUpdateSetting() {
		// Stores 1, meaning reduce quality, when the checker reports poor frame rate, otherwise 0.
		if (this.determineQuality && this.fpsChecker != null) {
			PlayerPrefs.SetInt (PlayerPrefKeys.PLAYER_PREFS_SYS_LOW_QUALITY_SETTING_KEY, this.fpsChecker.hasGoodFPS() ? 0 : 1);
		}
	}

	public void updateQualitySetting(bool turnThingsOff) {
		this.updateQualitySetting (turnThingsOff, true);
	}

	public void updateSaveBatterySetting(bool saveBattery) {
		this.updateSaveBatterySetting (saveBattery, true);
	}

	public void updateSaveBatterySetting(bool saveBattery, bool updateUserPref) {
		if (updateUserPref) {
			PlayerPrefs.SetInt (PlayerPrefKeys.PLAYER_PREFS_SAVE_BATTERY_SETTING_KEY, saveBattery ? 1 : 0);
		}

		if (saveBattery) {
			// The game's target rate caps the frame rate; -1 restores the platform default.
			Application.targetFrameRate = GameController.targetFrameRate;
		} else {
			Application.targetFrameRate = -1;
		}
	}

	public void updateQualitySetting(bool turnThingsOff, bool updateUserPref) {
		if (updateUserPref) {
			PlayerPrefs.SetInt (PlayerPrefKeys.PLAYER_PREFS_USER_LOW_QUALITY_SETTING_KEY, turnThingsOff ? 1 : 0);
		}

		// Requires a SkyboxCamera and a CameraTiltController in children, an Animator on mainLight
		// and a ScoreManager on this object.
		SkyboxCamera skyboxCamera = this.gameObject.GetComponentInChildren<SkyboxCamera> ();
		skyboxCamera.setAnimateCamera(!turnThingsOff);

		mainLight.GetComponent<Animator> ().enabled = !turnThingsOff;
		this.gameObject.GetComponent<ScoreManager>().displayIndividualBallScore = !turnThingsOff;

		// Turning low quality off leaves camera tilt as it is; only turning it on forces tilt and
		// its toggle off.
		if (turnThingsOff) {
			CameraTiltController ctc = this.gameObject.GetComponentInChildren<CameraTiltController> ();
			ctc.SetCameraTilt (false);
			this.camTiltToggle.isOn = false;
		}
	}
}

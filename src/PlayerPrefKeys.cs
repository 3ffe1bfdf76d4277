/*
 * Static string constants used as stored-setting keys; the field names tie each key to a volume,
 * quality, battery, camera-tilt or prompt-count setting.
 */
using UnityEngine;

public class PlayerPrefKeys{

	public static string PLAYER_PREFS_SFX_VOL_KEY = "SFXVOL";
	public static string PLAYER_PREFS_BGM_VOL_KEY = "BGMVOL";
    public static string PLAYER_PREFS_SYS_LOW_QUALITY_SETTING_KEY = "SYSLOWQUAL";
	public static string PLAYER_PREFS_USER_LOW_QUALITY_SETTING_KEY = "USERLOWQUAL";
	public static string PLAYER_PREFS_SAVE_BATTERY_SETTING_KEY = "SAVEBATT";
	public static string PLAYER_PREFS_CAMERA_TILT_KEY = "CAMTILT";
	public static string PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY = "UNCRGCNT";
}

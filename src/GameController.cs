/*
 * Acts as the persistent controller of the game: it survives scene loads, holds the player's
 * progress (levels, scores, stars, coins, power-ups, pace, play time), and drives level starts,
 * pausing and completion. Progress is saved to a local file on every change and also to the cloud
 * through GPGSession when the player is signed in. On load, cloud data delivered by GPGSession is
 * compared with the local file by played time, and the longer one wins; with neither, defaults
 * apply. Login tracks failed sign-ins in PlayerPrefs so repeated failures stop automatic sign-in
 * attempts. The level cache and the play counter for interstitial ads are kept only in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameController : MonoBehaviour
{

    /// <summary>
    /// The single surviving instance; other scripts and GPGSession callbacks reach the controller
    /// through this.
    /// </summary>
    public static GameController controller;

    /// <summary>
    /// Total played minutes, summed from calculatePlayDuration results and saved; it decides which
    /// copy wins in load and in cloud conflicts.
    /// </summary>
    private int playedDuration = 0;

    /// <summary>
    /// thisPlayedLevel is the level being played; nextPlayedLevel is the one loadNextLevel will
    /// open.
    /// </summary>
    private SecureInt thisPlayedLevel,
                        nextPlayedLevel;

    private Level thisCurrentLevel;

    /// <summary>
    /// Keyed by level number; a key being present is what marks a level as completed (see
    /// hasCompletedLevel).
    /// </summary>
    private Dictionary<int, SecureInt> levelHighScores = new Dictionary<int, SecureInt>();

    private Dictionary<int, SecureInt> levelStars = new Dictionary<int, SecureInt>();

    /// <summary>
    /// Keyed by BallColour.name, holding the remaining purchased count.
    /// </summary>
    private Dictionary<string, SecureInt> purchasedPowerupBalls = new Dictionary<string, SecureInt>();

    /// <summary>
    /// Kept only in memory and never saved.
    /// </summary>
    private Dictionary<int, Level> levelCache = new Dictionary<int, Level>();

    private bool playEnabled = false;

    /// <summary>
    /// Counts finished plays (completed or lost) since the last resetPlayCount; ten or more allows
    /// an interstitial ad.
    /// </summary>
    private int playCount = 0;

    private float gameStartTime;

    private static string gameDataFileName = "/gameData.dat";
    private static string gameVersionFileName = "/version.dat";

    private static string gameSceneString = "Game";
    private static string mainSceneString = "Main";

    public static int targetFrameRate = 30;
    public static int pausedFrameRate = 15;

    /// <summary>
    /// Stores the count of consecutive failed sign-ins; the key is deleted on success.
    /// </summary>
    private static string PLAYER_PREFS_LOGIN_FAILED_KEY = "LOGINFAIL";

    public float pace { get; private set; }

    public SecureInt maxPlayedLevel { get; private set; }

    public SecureInt coins { get; private set; }

    public bool authenticated {get; private set;}

    public bool demoMode;

    public GameObject playField, mainMenuUI;

    /// <summary>
    /// Looked up on every access, so it returns whatever Canvas is currently first among the
    /// children.
    /// </summary>
    private Canvas loadingCanvas
    {
        get
        {
            return GetComponentInChildren<Canvas>();
        }
    }

    /// <summary>
    /// Each scene load brings a new controller. The first one becomes the persistent instance, and
    /// later ones hand their scene references to it and destroy themselves.
    /// </summary>
    void Awake()
    {
        playEnabled = false;
        Time.timeScale = 1.0F;

        //make sure there is single controller
        if (controller == null)
        {
            DontDestroyOnLoad(gameObject);
            controller = this;

            // Platform setup must come before load and login, since login uses Social and
            // GPGSession.
            GPGSession.initAndActivateGooglePlayGame();
            // Starts from local data at once so a level can run before the asynchronous sign-in
            // and cloud load finish.
            load(null, true);
            login(false);
        }
        else if (controller != this)
        {
            // The persistent controller keeps progress but needs this scene's playField and menu,
            // so they are copied before the level starts.
            controller.playEnabled = false;
            controller.demoMode = demoMode;
            controller.playField = playField;
            controller.mainMenuUI = mainMenuUI;
            controller.startLevel(playField.GetComponent<LevelManager>());

            Destroy(gameObject);
            if (demoMode)
            {
                // Runs in demo mode only, so the new scene's menu shows the current sign-in state.
                mainMenuUI.GetComponent<MainMenuController>().setupGPG(controller.authenticated);
            }

        }

    }

    /// <summary>
    /// Signs in to Google Play Games, unless earlier failures suppress the automatic attempt, and
    /// then loads the cloud or local progress. Trace of failures: no key → attempt; a failure sets
    /// 1; next launch, count 1 → attempt again; a failure sets 2; later launches skip sign-in
    /// unless force is true. A success deletes the key.
    /// </summary>
    public void login(bool force)
    {
        Debug.Log("[ELRITRA] GameController.login start ");
        bool shouldContinue = true;

        bool prefsContainsLoginFailedKey = PlayerPrefs.HasKey(PLAYER_PREFS_LOGIN_FAILED_KEY);
        int loginFailedCount = 0;
        if (prefsContainsLoginFailedKey)
        {
            loginFailedCount = PlayerPrefs.GetInt(PLAYER_PREFS_LOGIN_FAILED_KEY);
        }
        // Only a count of exactly 1 allows an automatic retry; counts of 2 or more need force.
        if (!authenticated && (!prefsContainsLoginFailedKey || (prefsContainsLoginFailedKey && loginFailedCount == 1) || force))
        {
            
            loadingCanvas.enabled = true;
            
            Social.localUser.Authenticate((bool success) =>
            {
                if(success)
                {
                    authenticated = true;
                    Debug.Log("[ELRITRA] login success ");
                    // The cloud load is asynchronous and ends in load(data, false), which compares
                    // cloud and local data.
                    GPGSession.getInstance().loadGame();
                    if (PlayerPrefs.HasKey(PLAYER_PREFS_LOGIN_FAILED_KEY))
                    {
                        PlayerPrefs.DeleteKey(PLAYER_PREFS_LOGIN_FAILED_KEY);
                    }
                }
                else
                {
                    authenticated = false;
                    Debug.Log("[ELRITRA] login failed ");
                    loadingCanvas.GetComponentInChildren<Text>().text = "Login failed";
                    load(null, false);

                    if (PlayerPrefs.HasKey(PLAYER_PREFS_LOGIN_FAILED_KEY))
                    {
                        // loadFailedCount was read before the attempt, so this adds one to that
                        // value.
                        PlayerPrefs.SetInt(PLAYER_PREFS_LOGIN_FAILED_KEY, loginFailedCount+1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt(PLAYER_PREFS_LOGIN_FAILED_KEY, 1);
                    }
                }

                mainMenuUI.GetComponent<MainMenuController>().setupGPG(authenticated);
                AnalyticsHelper.login(authenticated, coins.getValue());

                loadingCanvas.enabled = false;
                Debug.Log("[ELRITRA] login done");
            });
            // The callback does the menu setup and analytics itself, so the code below must not
            // repeat them.
            shouldContinue = false;
        }

        if (shouldContinue)
        {
            // Reached when sign-in was suppressed by earlier failures, or when already signed in
            // while the key exists; both paths use local data only.
            if (prefsContainsLoginFailedKey)
            {
                authenticated = false;
                load(null, false);

                mainMenuUI.GetComponent<MainMenuController>().setupGPG(authenticated);
                AnalyticsHelper.login(authenticated, coins.getValue());
            }
            else
            {
                // Reached only when already signed in with no failure key, so the cloud save is
                // loaded again.
                GPGSession.getInstance().loadGame();
                mainMenuUI.GetComponent<MainMenuController>().setupGPG(authenticated);
                AnalyticsHelper.login(authenticated, coins.getValue());
            }
        }
    }

    public void logout()
    {
        authenticated = false;
        GPGSession.getInstance().signout();
        mainMenuUI.GetComponent<MainMenuController>().setupGPG(authenticated);
    }

    public void startGame()
    {
        playEnabled = true;
    }

    public bool isPlaying()
    {
        return playEnabled;
    }

    public void pause()
    {
        playEnabled = false;
        Time.timeScale = 0f;
    }
    
    /// <summary>
    /// The time scale is restored at once, but play is enabled a frame later through the coroutine.
    /// </summary>
    public void unpause()
    {
        Time.timeScale = 1f;
        StartCoroutine(unpauseCoroutine());
    }

    IEnumerator unpauseCoroutine()
    {
        
        //unpause after one frame so that time can be properly updated.
        yield return new WaitForEndOfFrame();
        playEnabled = true;
    }

    /// <summary>
    /// Recalculates only when no level is cached or the played level number has changed since the
    /// last call.
    /// </summary>
    public Level getLevel()
    {
        if (thisCurrentLevel == null || thisCurrentLevel.LevelNumber != thisPlayedLevel.getValue())
        {
            thisCurrentLevel = LevelManager.calculateLevel(thisPlayedLevel.getIntValue());
        }

        return thisCurrentLevel;
    }

    /// <summary>
    /// Records a finished level: it keeps the best score and best stars per level, adds coins,
    /// advances the next level, raises the max played level, and folds in pace and played minutes.
    /// It then picks at most one achievement, posts to leaderboards when signed in, and saves.
    /// isBestScore is true on a first completion or on a strictly higher score.
    /// </summary>
    public void completedLevel(SecureInt score, int stars, SecureInt coinEarned, SecureInt longestChain, float pace, int playedDuration, out bool isBestScore)
    {
        playCount++;
        bool isFirstCompletion = false;

        playEnabled = false;

        //store high score
        if (!levelHighScores.ContainsKey(thisPlayedLevel.getIntValue()))
        {
            levelHighScores[thisPlayedLevel.getIntValue()] = new SecureInt(score);
            isBestScore = true;

            isFirstCompletion = true;
        }
        else if (levelHighScores.ContainsKey(thisPlayedLevel.getIntValue()) && score.getValue() > levelHighScores[thisPlayedLevel.getIntValue()].getValue())
        {
            levelHighScores[thisPlayedLevel.getIntValue()] = new SecureInt(score);
            isBestScore = true;
        }
        else
        {
            isBestScore = false;
        }

        //store stars
        if (!levelStars.ContainsKey(thisPlayedLevel.getIntValue()))
        {
            levelStars[thisPlayedLevel.getIntValue()] = new SecureInt(stars);
        }
        else if (levelStars.ContainsKey(thisPlayedLevel.getIntValue()) && stars > levelStars[thisPlayedLevel.getIntValue()].getValue())
        {
            levelStars[thisPlayedLevel.getIntValue()] = new SecureInt(stars);
        }

        //store played stuff
        coins.add(coinEarned);
        // A fresh SecureInt is made so that adding 1 does not change thisPlayedLevel.
        nextPlayedLevel = new SecureInt(thisPlayedLevel);
        nextPlayedLevel.add(1);

        if (thisPlayedLevel.getValue() > maxPlayedLevel.getValue())
        {
            maxPlayedLevel = new SecureInt(thisPlayedLevel);
        }

        // A running average that gives the newest play half the weight; for example, pace 1.5 and
        // a new 2.5 give 2.0.
        this.pace = (this.pace + pace) / 2.0f;
        this.playedDuration += playedDuration;

        string achievement = null;
        Level currentLevel = getLevel();
        Level nextLevel = LevelManager.calculateNextLevel(currentLevel);
        // The colour achievement fires when the next level allows a different number of colours
        // than this one, keyed by this level's count (2 to 6).
        if (authenticated && currentLevel.ColoursAllow != nextLevel.ColoursAllow && isFirstCompletion)
        {
            if (currentLevel.ColoursAllow == 2)
            {
                achievement = "ACHIEVEMENT_2_COLOURS_ID";
            }
            else if (currentLevel.ColoursAllow == 3)
            {
                achievement = "ACHIEVEMENT_3_COLOURS_ID";
            }
            else if (currentLevel.ColoursAllow == 4)
            {
                achievement = "ACHIEVEMENT_4_COLOURS_ID";
            }
            else if (currentLevel.ColoursAllow == 5)
            {
                achievement = "ACHIEVEMENT_5_COLOURS_ID";
            }
            else if (currentLevel.ColoursAllow == 6)
            {
                achievement = "ACHIEVEMENT_6_COLOURS_ID";
            }
        }

        // Only levels 100, 200, 300 and 500 map to an achievement here. Since this runs after the
        // colour check, a milestone replaces a colour achievement picked for the same level.
        if (authenticated && currentLevel.LevelNumber % 100 == 0 && isFirstCompletion)
        {
            if (currentLevel.LevelNumber == 100)
            {
                achievement = "ACHIEVEMENT_HUNDRED_ID";
            }
            else if (currentLevel.LevelNumber == 200)
            {
                achievement = "ACHIEVEMENT_TWO_HUNDRED_ID";
            }
            else if (currentLevel.LevelNumber == 300)
            {
                achievement = "ACHIEVEMENT_THREE_HUNDRED_ID";
            }
            else if (currentLevel.LevelNumber == 500)
            {
                achievement = "ACHIEVEMENT_FIVE_HUNDRED_ID";
            }
        }

        if (authenticated)
        {
            GPGSession.getInstance().postLevelCompleted(thisPlayedLevel, score, longestChain, achievement);
        }

        save();
    }

    public void gameover()
    {
        playCount++;
        playEnabled = false;
    }

    public void loadMain()
    {
        unpause();
        SceneManager.LoadScene(mainSceneString);
    }

    public void reloadLevel()
    {
		SceneManager.LoadScene(gameSceneString);
    }

    public void loadNextLevel()
    {
		loadLevel(nextPlayedLevel.getIntValue());
    }

	/// <summary>
	/// thisPlayedLevel is set before the scene load, so the new scene's Awake and startLevel build
	/// this level.
	/// </summary>
	public void loadLevel(int levelNumber)
	{
        playField.GetComponentInChildren<QualitySettingManager>().checkAndUpdateSetting();
		thisPlayedLevel = new SecureInt(levelNumber);
        SceneManager.LoadScene(gameSceneString);
	}

    /// <summary>
    /// Picks the progress source: cloud data if signed in, given, and at least as long in played
    /// time as the local file; otherwise the local file; otherwise defaults. For example, cloud 120
    /// minutes vs local 90 loads the cloud, and a tie also picks the cloud. canStartLevel is true
    /// only on the first Awake.
    /// </summary>
    public void load(GameDataV1x0 gameData, bool canStartLevel)
    {
        Debug.Log("[ELRITRA] GameController.load start gameData is null=" + (gameData == null));

        GameDataV1x0 localStoredData = loadLocalData();
        
        if (authenticated && gameData != null)
        {
            if (localStoredData == null || gameData.playedDuration >= localStoredData.playedDuration)
            {
                Debug.Log("[ELRITRA] GameController.load loading from GPG duration=" + gameData.playedDuration);
                loadGameDataV1x0(gameData);
            }
            else
            {
                Debug.Log("[ELRITRA] GameController.load loading from localData duration=" + localStoredData.playedDuration);
                loadGameDataV1x0(localStoredData);
            }
        }
        else
        {
            if (localStoredData != null)
            {
                Debug.Log("[ELRITRA] GameController.load loading from localData duration=" + localStoredData.playedDuration);
                loadGameDataV1x0(localStoredData);
            }
            else
            {
                Debug.Log("[ELRITRA] GameController.load use default");
                setDefaultGameData();
            }
        }

        if (canStartLevel)
        {
            startLevel(playField.GetComponent<LevelManager>());    
        }
        Debug.Log("[ELRITRA] GameController.load end");
    }

    void startLevel(LevelManager levelManager)
    {
        // Uses controller rather than this, since the call may arrive from a newer scene's
        // instance through Awake.
        levelManager.setup(controller.getLevel());
        levelManager.createLevel();
        gameStartTime = Time.time;

        if (!demoMode)
        {
            AnalyticsHelper.startLevel(getLevel());
        }
    }

    /// <summary>
    /// The local file is written whether or not the cloud save is attempted, so an offline player
    /// keeps progress.
    /// </summary>
    void save()
    {
        GameDataV1x0 dataToSave = new GameDataV1x0(maxPlayedLevel, coins, levelHighScores, levelStars, purchasedPowerupBalls, pace, playedDuration);
        if (authenticated)
        {
            GPGSession.getInstance().saveGame(dataToSave);
        }

        saveToLocal(dataToSave);

    }

    void saveToLocal(GameDataV1x0 data)
    {
        BinaryFormatter bF = new BinaryFormatter();
        FileStream fileStream = File.Create(Application.persistentDataPath + gameDataFileName);
        bF.Serialize(fileStream, data);
        fileStream.Close();

        FileStream versionFileStream = File.Create(Application.persistentDataPath + gameVersionFileName);
        // The version is written to its own file so loadLocalData can reject mismatched data
        // without deserializing it.
        bF.Serialize(versionFileStream, GameDataV1x0.GAME_DATA_VERSION);
        versionFileStream.Close();
    }

    void setDefaultGameData()
    {
        maxPlayedLevel = new SecureInt(0);
        coins = new SecureInt(0);
        pace = 1.5f;
        playedDuration = 0;
        levelHighScores.Clear();
        nextPlayedLevel = new SecureInt(maxPlayedLevel);
        nextPlayedLevel.add(1);

        thisPlayedLevel = new SecureInt(nextPlayedLevel);

    }

    GameDataV1x0 loadLocalData()
    {
        GameDataV1x0 result = null;
        // Both files must exist, and the stored version must equal GAME_DATA_VERSION; otherwise
        // null is returned and load falls back to defaults.
        if(File.Exists(Application.persistentDataPath + gameDataFileName) && File.Exists(Application.persistentDataPath + gameVersionFileName))
        {
            BinaryFormatter bF = new BinaryFormatter();
            bF.Binder = new GameDataBinder();
            FileStream versionFileStream = File.Open(Application.persistentDataPath + gameVersionFileName, FileMode.Open);
            int version = (int)bF.Deserialize(versionFileStream);
            versionFileStream.Close();

            if(version == GameDataV1x0.GAME_DATA_VERSION)
            {
                FileStream fileStream = File.Open(Application.persistentDataPath + gameDataFileName, FileMode.Open);
                result = (GameDataV1x0)bF.Deserialize(fileStream);
                fileStream.Close();
            }
        }
        return result;
    }

    void loadGameDataV1x0(GameDataV1x0 data)
    {
        maxPlayedLevel = data.maxPlayedLevel;
        coins = data.coins;
        pace = data.pace;
        playedDuration = data.playedDuration;
        levelHighScores.Clear();
        foreach(LevelScore ls in data.levelHighScores)
        {
            levelHighScores[ls.level] = ls.score;
        }

        levelStars.Clear();
        foreach(LevelScore ls in data.levelStars)
        {
            levelStars[ls.level] = ls.score;
        }

        purchasedPowerupBalls.Clear();
        foreach(StringSecureIntPair s in data.purchasedPowerupBalls)
        {
            purchasedPowerupBalls[s.key] = s.value;
        }

        // Play resumes at the first level beyond the highest played; for example, max 12 makes
        // both next and current level 13.
        nextPlayedLevel = new SecureInt(maxPlayedLevel);
        nextPlayedLevel.add(1);

        thisPlayedLevel = new SecureInt(nextPlayedLevel);
    }

    public SecureInt getPowerupCount(BallColour ballColour)
    {
        if(purchasedPowerupBalls.ContainsKey(ballColour.name))
        {
            return purchasedPowerupBalls[ballColour.name];
        }
        return null;

    }

    public void addPowerup(BallColour ballColour, SecureInt count)
    {
        if (purchasedPowerupBalls.ContainsKey(ballColour.name))
        {
            purchasedPowerupBalls[ballColour.name].add(count);
        }
        else
        {
            purchasedPowerupBalls.Add(ballColour.name, new SecureInt(count));
        }

        save();
    }

    /// <summary>
    /// Does nothing and saves nothing when this colour has never been bought.
    /// </summary>
    public void usePowerup(BallColour ballColour)
    {
        if (purchasedPowerupBalls.ContainsKey(ballColour.name))
        {
            purchasedPowerupBalls[ballColour.name].subtractOne();
            save();
        }
    }

    public void transact(bool addition, SecureInt amount)
    {
        if (addition)
        {
            coins.add(amount);

        }
        else
        {
            // Spending adds the negated amount; for example, 50 becomes add(-50).
            coins.add(amount.getValue() * -1);
        }

        save();
    }

    public bool hasCompletedLevel(int levelNumber)
    {
        return levelHighScores.ContainsKey(levelNumber);
    }

    public SecureInt getLevelHighScore(int levelNumber)
    {
        if (levelHighScores.ContainsKey(levelNumber))
        {
            return levelHighScores[levelNumber];
        }

        return null;
    }

    public SecureInt getLevelStars(int levelNumber)
    {
        if (levelStars.ContainsKey(levelNumber))
        {
            return levelStars[levelNumber];
        }

        return null;
    }

    public Level getLevelFromCache(int levelNumber)
    {
        if (levelCache.ContainsKey(levelNumber))
        {
            return levelCache[levelNumber];
        }
        return null;
    }

    public void addLevelToCache(Level level)
    {
        if (levelCache.ContainsKey(level.LevelNumber))
        {
            levelCache[level.LevelNumber] = level;
        }
        else
        {
            levelCache.Add(level.LevelNumber, level);
        }
    }

    /// <summary>
    /// Counts both completions and game overs, and stays at or above 10 until resetPlayCount.
    /// </summary>
    public bool isPlayEnoughToShowInterstitalAd()
    {
        return playCount >= 10;
    }

    public void resetPlayCount()
    {
        playCount = 0;
    }

    /// <summary>
    /// Whole minutes since startLevel, rounded down, with a minimum of 1: 150 seconds gives 2, and
    /// 30 seconds gives 1.
    /// </summary>
    public int calculatePlayDuration()
    {
        int minutes = (int)Math.Floor((Time.time - gameStartTime) / 60d);
        if (minutes == 0)
        {
            minutes = 1;
        }
        return minutes;
    }

}

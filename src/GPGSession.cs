/*
 * Wraps Google Play Games for sign-out, leaderboard and achievement posting, and loading and
 * saving one cloud save slot. Loading and saving are chains of asynchronous callbacks: loadGame
 * opens the slot, onSavedGameOpenedForRead reads its bytes, and onSavedGameRead turns them into
 * game data and hands the result to GameController.load. saveGame keeps the data in a field, opens
 * the slot, then onSavedGameOpenedReadyForWrite writes it with a screenshot and play time, and
 * onSavedGameWritten logs the outcome. Every failure in the load chain still calls
 * GameController.load with null, so the game falls back to local or default data.
 * initAndActivateGooglePlayGame must run before any of these calls.
 */
using System.IO;



using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class GPGSession
{

    /// <summary>
    /// Both the read and write paths open this name, so they always address the same cloud slot.
    /// </summary>
    static string SAVE_GAME_FILENAME = "galaxybubble3d.savegame.dat";

    /// <summary>
    /// Lazily created by getInstance and shared by every caller in GameController.
    /// </summary>
    static GPGSession session;

    /// <summary>
    /// Holds the data between saveGame and its asynchronous open callback, since that callback's
    /// signature has no parameter for it; the write callback skips writing while this is null.
    /// </summary>
    GameDataV1x0 data;

    GPGSession()
    {

    }

    public static GPGSession getInstance()
    {
        if (session == null)
        {
            session = new GPGSession();
        }

        return session;
    }

    public static void initAndActivateGooglePlayGame()
    {
        // Saved games must be enabled in the configuration, or the SavedGame client used by
        // loadGame and saveGame is unusable.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
    }

    public void signout()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    /// <summary>
    /// Posts the level number, the score and the longest chain to three leaderboards, and unlocks
    /// the achievement (progress 100 means fully complete) only when one is given. Each report
    /// completes asynchronously; failures are only logged, and nothing is retried.
    /// </summary>
    public void postLevelCompleted(SecureInt levelNumber, SecureInt levelScore, SecureInt longestChain, string achievement)
    {
        //log game achievement
        Social.ReportScore(levelNumber.getValue(), "LEADERBOARD_CURRENT_LEVEL_ID", (bool success) =>
        {
            // handle success or failure
            if (success)
            {

            }
            else
            {
                Debug.LogWarning("Failed to publish level number to leaderboard.");
            }
        });

        Social.ReportScore(levelScore.getValue(), "LEADERBOARD_HIGH_SCORE_ID", (bool success) =>
        {
            // handle success or failure
            if (success)
            {

            }
            else
            {
                Debug.LogWarning("Failed to publish score to leaderboard.");
            }
        });

        Social.ReportScore(longestChain.getValue(), "LEADERBOARD_LONGEST_CHAIN_ID", (bool success) =>
        {
            // handle success or failure
            if (success)
            {

            }
            else
            {
                Debug.LogWarning("Failed to publish longest chain to leaderboard.");
            }
        });

        if (achievement != null)
        {
            Social.ReportProgress(achievement, 100, (bool success) =>
            {

                if (success)
                {

                }
                else
                {
                    Debug.LogWarning("Failed to achievement: " + achievement);
                }
            });
        }
    }

    public void loadGame()
    {
        Debug.Log("[ELRITRA] GPGSession.loadGame start");
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        // When the device and server copies conflict, the copy with the longer playtime wins. That
        // playtime comes from playedDuration at write time, matching the rule GameController.load
        // uses to choose between cloud and local data.
        savedGameClient.OpenWithAutomaticConflictResolution(SAVE_GAME_FILENAME, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, onSavedGameOpenedForRead);
        Debug.Log("[ELRITRA] GPGSession.loadGame end");
    }

    public void onSavedGameOpenedForRead(SavedGameRequestStatus status, ISavedGameMetadata metadata)
    {
        Debug.Log("[ELRITRA] GPGSession.onSavedGameOpenedForRead start");
        if (status == SavedGameRequestStatus.Success)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            // The read runs asynchronously, so the analytics and log lines below mark only a
            // successful open, not a finished read.
            savedGameClient.ReadBinaryData(metadata,onSavedGameRead);

            AnalyticsHelper.logLoadGame(true, true, status.ToString());
            Debug.Log("GPGSession.onSavedGameOpenedForRead done");
        }
        else
        {
            AnalyticsHelper.logLoadGame(true, false, status.ToString());
            Debug.LogError("Failed to openSavedGame for read status=" + status.ToString());
            // Falls back to local or default data so the game can start without the cloud copy.
            GameController.controller.load(null, false);
        }

        Debug.Log("[ELRITRA] GPGSession.onSavedGameOpenedForRead end");
    }

    public void onSavedGameRead(SavedGameRequestStatus status, byte[] data)
    {
        Debug.Log("[ELRITRA] GPGSession.onSavedGameRead start");
        if (status == SavedGameRequestStatus.Success)
        {
            // A null result means the bytes could not be deserialized; load(null, false) then uses
            // local or default data, as on a failed read.
            GameDataV1x0 loadedData = convertByteArrayToData(data);
            if (loadedData != null)
            {
                GameController.controller.load(loadedData, false);
            }
            else
            {
                GameController.controller.load(null, false);
            }

            AnalyticsHelper.logLoadGame(false, true, status.ToString());
            Debug.Log("Loaded game!");
        }
        else
        {
            AnalyticsHelper.logLoadGame(false, false, status.ToString());
            Debug.LogError("Failed to read data from saved game status=" + status.ToString());
            GameController.controller.load(null, false);
        }
        Debug.Log("[ELRITRA] GPGSession.onSavedGameRead end");
    }

	public void saveGame(GameDataV1x0 data)
	{
        Debug.Log("[ELRITRA] GPGSession.saveGame start");
        // Stored for the asynchronous callback; a later saveGame before the callback fires
        // replaces what gets written.
        this.data = data;
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        savedGameClient.OpenWithAutomaticConflictResolution(
            SAVE_GAME_FILENAME, 
			DataSource.ReadCacheOrNetwork, 
            ConflictResolutionStrategy.UseLongestPlaytime, 
            onSavedGameOpenedReadyForWrite);
        Debug.Log("[ELRITRA] GPGSession.saveGame end");
    }

    public void onSavedGameOpenedReadyForWrite(SavedGameRequestStatus status, ISavedGameMetadata metadata)
    {
        Debug.Log("[ELRITRA] GPGSession.onSavedGameOpenedReadyForWrite start");
        // Writing needs both an opened slot and data to write; otherwise only the failure is
        // logged and nothing is committed.
        if (status == SavedGameRequestStatus.Success && data != null)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            SavedGameMetadataUpdate.Builder updateBuilder = new SavedGameMetadataUpdate.Builder();
            Texture2D screenShot = getScreenshot();
            updateBuilder = updateBuilder
                .WithUpdatedDescription("Save game")
                .WithUpdatedPlayedTime(new System.TimeSpan(0, data.playedDuration, 0))
                .WithUpdatedPngCoverImage(screenShot.EncodeToPNG());
            // The PNG bytes were already encoded, so the texture is no longer needed and is
            // destroyed to release it.
            UnityEngine.Object.Destroy(screenShot);
			SavedGameMetadataUpdate updatedMetadata = updateBuilder.Build();
			savedGameClient.CommitUpdate(metadata, updatedMetadata, convertDataToByteArray(data), onSavedGameWritten);

            AnalyticsHelper.logSaveGame(true, true, status.ToString());
            Debug.Log("[ELRITRA] GPGSession.onSavedGameOpenedReadyForWrite success");
        }
        else
        {
            AnalyticsHelper.logSaveGame(true, false, status.ToString());
            Debug.LogError("Failed to openSavedGame for writing status=" + status.ToString());
        }
        Debug.Log("[ELRITRA] GPGSession.onSavedGameOpenedReadyForWrite end");
    }

    /// <summary>
    /// Uses GameDataBinder for type resolution. Any exception during deserialization, including a
    /// cast failure, is caught and yields null, which callers treat as "no usable cloud data".
    /// </summary>
    GameDataV1x0 convertByteArrayToData(byte[] data)
    {
        BinaryFormatter bF = new BinaryFormatter();
        bF.Binder = new GameDataBinder();
        GameDataV1x0 loadedData = null;
        try
        {
            MemoryStream memStream = new MemoryStream(data);
            loadedData = (GameDataV1x0)bF.Deserialize(memStream);
            memStream.Close();
        }
        catch
        {
            loadedData = null;
            Debug.LogError("Failed to read data from saved game stream");
        }

        return loadedData;
    }


	/// <summary>
	/// Serializes into a memory stream and copies its contents into an array of exactly the
	/// stream's length.
	/// </summary>
	private byte[] convertDataToByteArray(GameDataV1x0 gameData)
	{
		BinaryFormatter bF = new BinaryFormatter();
		MemoryStream memStream = new MemoryStream();

		bF.Serialize(memStream, data);
		// Serialize leaves the position at the end; without rewinding, Read would copy nothing.
		memStream.Seek( 0, SeekOrigin.Begin );
		byte[] outBytes = new byte[memStream.Length];
		memStream.Read (outBytes, 0, (int) memStream.Length);

		memStream.Close();
		return outBytes;
	}


	public void onSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
        Debug.Log("[ELRITRA] GPGSession.onSavedGameWritten start");
        if (status == SavedGameRequestStatus.Success)
        {
            AnalyticsHelper.logSaveGame(false, true, status.ToString());
            Debug.Log("Saved game! Yeah");
        }
        else
        {
            AnalyticsHelper.logSaveGame(false, false, status.ToString());
            Debug.LogError("Failed to write data to saved game status=" + status.ToString());
        }
        Debug.Log("[ELRITRA] GPGSession.onSavedGameWritten end");
    }

	/// <summary>
	/// Grabs the bottom-left part of the current screen into a 1024x700 texture for the save cover
	/// image.
	/// </summary>
	Texture2D getScreenshot()
	{
        Texture2D screenShot = new Texture2D(1024, 700);
        // The rectangle keeps the 1024:700 proportion of the texture based on screen width; for
        // example, width 512 gives height 512*700/1024 = 350.
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.width * 700 / 1024), 0, 0);
        return screenShot;
	}

    public void showLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    public void showAchievement()
    {
        Social.ShowAchievementsUI();
    }
}

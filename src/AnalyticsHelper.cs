/*
 * Reports gameplay, purchase, login, frame-rate, ad and save-game events as Unity Analytics custom
 * events. Each static method builds a fresh dictionary of parameters and sends it under a fixed
 * event name. The level-win, power-ball purchase and interstitial methods also increment Play
 * Games event counters, but only when GameController.controller.authenticated is true, so
 * unauthenticated players still produce the Analytics event. Nothing is stored between calls, so
 * the methods are independent and can be called in any order.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsHelper : MonoBehaviour {

    public static void startLevel (Level level) {

        IDictionary<string, object> data = new Dictionary<string, object>() {
            { "level", level.LevelNumber }
        };

        Analytics.CustomEvent ("level.start", data);
    }

    /// <summary>
    /// Sends "level.win" with the level number, coins earned, stars and duration. When
    /// authenticated, it also adds 1 to the stages-completed counter and adds coinEarned to the
    /// cumulative coin counter, so coinEarned 25 adds 25.
    /// </summary>
    public static void completedLevel (Level level, int coinEarned, int stars, int playedDuration) {

        IDictionary<string, object> data = new Dictionary<string, object>() {
            { "level", level.LevelNumber },
            { "earn", coinEarned },
            { "stars", stars },
            { "duration", playedDuration}
        };

        Analytics.CustomEvent ("level.win", data);

        if (GameController.controller.authenticated) {
            //Record an event on increment. Metric event "Stages Completed"
            PlayGamesPlatform.Instance.Events.IncrementEvent(
                "YOUR_EVENT_ID_STAGES_COMPLETED",
                1
            );
            //Record cumalative gold coin
            PlayGamesPlatform.Instance.Events.IncrementEvent(
                "YOUR_EVENT_ID_CUMULATIVE_GOLD_COINS",
                (uint) coinEarned
            );
        }
    }

    public static void gameover (Level level, int playedDuration) {

        IDictionary<string, object> data = new Dictionary<string, object>() {
            { "level", level.LevelNumber },
            { "duration", playedDuration}
        };

        Analytics.CustomEvent ("level.gameover", data);

    }

    /// <summary>
    /// The coins argument is not part of the Analytics payload. It only feeds the coins-spent Play
    /// Games counter, and only for authenticated players.
    /// </summary>
    public static void purchasePowerball (int coins, int twin, int bomb, int rainbow) {

        IDictionary<string, object> data = new Dictionary<string, object>() {
            { "twin", twin },
            { "bomb", bomb },
            { "rainbow", rainbow }
        };

        Analytics.CustomEvent ("purchase.powerball", data);

        if (GameController.controller.authenticated) {
            //Record coin spent
            PlayGamesPlatform.Instance.Events.IncrementEvent(
                "YOUR_EVENT_ID_COINS_SPENT",
                (uint) coins 
            );
        }
    }

    public static void login (bool authenticated, long coins) {
        
        IDictionary<string, object> data = new Dictionary<string, object>() {
            { "auth", authenticated },
            { "coins", coins }
        };

        Analytics.CustomEvent ("game.login", data);
    }

    /// <summary>
    /// fpsValue is sent as the float it arrives as under "fps", with no rounding or averaging here.
    /// </summary>
    public static void fpsCount (float fpsValue) {

        IDictionary<string, object> data = new Dictionary<string, object>() {
            { "fps", fpsValue }
        };

        Analytics.CustomEvent ("game.fps", data);
    }

    /// <summary>
    /// The payload is an empty dictionary, so the event carries only its name.
    /// </summary>
    public static void showInterstitialAds() {
        IDictionary<string, object> data = new Dictionary<string, object> ();

        Analytics.CustomEvent ("ad.interstitial", data);

        if (GameController.controller.authenticated) {
            //Record an event on increment. Metric event "Watch Ad"
            PlayGamesPlatform.Instance.Events.IncrementEvent(
                "YOUR_EVENT_ID_WATCH_AD",
                1
            );
        }

    }

    /// <summary>
    /// The payload key is the callback name chosen from openGame, and its value is success; a
    /// failure also adds the status text. For example, openGame true, success false and status "x"
    /// send {"onSavedGameOpenedForRead": false, "status": "x"} as "debug.loadgame".
    /// </summary>
    public static void logLoadGame (bool openGame, bool success, string status) {
        
        string action = null;
        if (openGame) {
            action = "onSavedGameOpenedForRead";
        } else {
            action = "onSavedGameRead";
        }

        if (success) {
            IDictionary<string, object> data = new Dictionary<string, object>() {
                { action, true}
            };

            Analytics.CustomEvent ("debug.loadgame", data);
        } else {
            IDictionary<string, object> data = new Dictionary<string, object>() {
                { action, false},
                { "status", status }
            };

            Analytics.CustomEvent ("debug.loadgame", data);
        }
    }

    /// <summary>
    /// Follows the same shape as logLoadGame, but uses the write-side callback names and the
    /// "debug.savegame" event.
    /// </summary>
    public static void logSaveGame (bool openGame, bool success, string status) {

        string action = null;
        if (openGame) {
            action = "onSavedGameOpenedReadyForWrite";
        } else {
            action = "onSavedGameWritten";
        }

        if (success) {
            IDictionary<string, object> data = new Dictionary<string, object>() {
                { action, true}
            };
            Analytics.CustomEvent ("debug.savegame", data);
        } else {
            IDictionary<string, object> data = new Dictionary<string, object>() {
                { action, false},
                { "status", status }
            };
            Analytics.CustomEvent ("debug.savegame", data);
        }
    }

}

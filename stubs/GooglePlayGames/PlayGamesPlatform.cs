// Stand-in for the Google Play Games plugin: a local player who signs in, saved games kept in files
// under persistentDataPath, leaderboards, achievements and events kept in memory. No network.
// Compiled with the game's scripts, as Unity compiles plugin sources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesClientConfiguration
    {
        public bool savedGamesEnabled { get; private set; }

        public class Builder
        {
            bool savedGames;
            public Builder EnableSavedGames() { savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { savedGamesEnabled = savedGames }; }
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>Set by a test only: sign-in then answers failure.</summary>
        public static bool refuseSignIn;
        public static bool DebugLogEnabled { get; set; }
        static PlayGamesPlatform instance;

        PlayGamesClientConfiguration configuration;
        PlayGamesLocalUser user = new PlayGamesLocalUser();
        public Dictionary<string, long> leaderboards = new Dictionary<string, long>();
        public Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform { configuration = new PlayGamesClientConfiguration() }); } }
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform { configuration = configuration }; }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public ILocalUser localUser { get { return user; } }
        public ISavedGameClient SavedGame { get { return configuration.savedGamesEnabled ? new SavedGameClient() : null; } }
        public IEventsClient Events { get; } = new EventsClient();

        public void SignOut() { user.authenticated = false; Log("signed out"); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok && (!leaderboards.ContainsKey(board) || leaderboards[board] < score)) leaderboards[board] = score;
            callback(ok);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok && (!achievements.ContainsKey(achievementID) || achievements[achievementID] < progress)) achievements[achievementID] = progress;
            callback(ok);
        }

        public void ShowAchievementsUI() { Console.WriteLine("[gpg] achievements: " + (achievements.Count == 0 ? "none" : string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")))); }
        public void ShowLeaderboardUI() { Console.WriteLine("[gpg] leaderboards: " + (leaderboards.Count == 0 ? "none" : string.Join(", ", leaderboards.Select(l => l.Key + " " + l.Value)))); }

        internal static void Log(string text) { if (DebugLogEnabled) Console.WriteLine("[gpg] " + text); }
    }

    /// <summary>The local player. Signing in takes a second, as a round trip to the service would.</summary>
    class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; set; }

        public void Authenticate(Action<bool> callback)
        {
            GameObject runner = new GameObject("PlayGamesSignIn");
            UnityEngine.Object.DontDestroyOnLoad(runner);
            runner.AddComponent<SignInRunner>().StartCoroutine(Answer(runner, callback));
        }

        IEnumerator Answer(GameObject runner, Action<bool> callback)
        {
            yield return new WaitForSeconds(1f);
            authenticated = !PlayGamesPlatform.refuseSignIn;
            PlayGamesPlatform.Log(authenticated ? "signed in" : "sign-in refused");
            UnityEngine.Object.Destroy(runner);
            callback(authenticated);
        }
    }

    class SignInRunner : MonoBehaviour { }

    class EventsClient : IEventsClient
    {
        Dictionary<string, ulong> counts = new Dictionary<string, ulong>();

        public void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback)
        {
            callback(ResponseStatus.Success, counts.Select(c => (IEvent)new Event(c.Key, c.Value)).ToList());
        }

        public void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback)
        {
            ulong count;
            callback(counts.TryGetValue(eventId, out count) ? ResponseStatus.Success : ResponseStatus.NotFound, new Event(eventId, count));
        }

        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            ulong count;
            counts.TryGetValue(eventId, out count);
            counts[eventId] = count + stepsToIncrement;
            PlayGamesPlatform.Log("event " + eventId + " = " + counts[eventId]);
        }

        class Event : IEvent
        {
            public string Id { get; private set; }
            public ulong CurrentCount { get; private set; }
            public Event(string id, ulong count) { Id = id; CurrentCount = count; }
        }
    }

    /// <summary>Saved games as files: NAME.dat holds the data, NAME.meta the description and played time.</summary>
    class SavedGameClient : ISavedGameClient
    {
        static string Folder { get { return Path.Combine(Application.persistentDataPath, "gpg-saved-games"); } }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!((PlayGamesLocalUser)PlayGamesPlatform.Instance.localUser).authenticated) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
            SavedGameMetadata metadata = new SavedGameMetadata { Filename = filename };
            string meta = Path.Combine(Folder, filename + ".meta");
            if (File.Exists(meta))
            {
                string[] lines = File.ReadAllLines(meta);
                metadata.Description = lines[0];
                metadata.TotalTimePlayed = TimeSpan.FromMinutes(double.Parse(lines[1], System.Globalization.CultureInfo.InvariantCulture));
            }
            callback(SavedGameRequestStatus.Success, metadata);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            string data = Path.Combine(Folder, metadata.Filename + ".dat");
            completedCallback(SavedGameRequestStatus.Success, File.Exists(data) ? File.ReadAllBytes(data) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Directory.CreateDirectory(Folder);
            SavedGameMetadata saved = new SavedGameMetadata
            {
                Filename = metadata.Filename,
                Description = updateForMetadata.UpdatedDescription ?? metadata.Description,
                TotalTimePlayed = updateForMetadata.UpdatedPlayedTime ?? metadata.TotalTimePlayed
            };
            File.WriteAllBytes(Path.Combine(Folder, saved.Filename + ".dat"), updatedBinaryData);
            File.WriteAllLines(Path.Combine(Folder, saved.Filename + ".meta"),
                new[] { saved.Description, saved.TotalTimePlayed.TotalMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture) });
            callback(SavedGameRequestStatus.Success, saved);
        }

        class SavedGameMetadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public string Description { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes { Success = 0 }
    public enum ResponseStatus { Success = 1, NotFound = -6 }
    public class PlayerStats { }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
        string Id { get; }
        ulong CurrentCount { get; }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        public string UpdatedDescription { get; private set; }
        public TimeSpan? UpdatedPlayedTime { get; private set; }
        public byte[] UpdatedPngCoverImage { get; private set; }

        public class Builder
        {
            SavedGameMetadataUpdate update;
            public Builder WithUpdatedDescription(string description) { update.UpdatedDescription = description; return this; }
            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime) { update.UpdatedPlayedTime = newPlayedTime; return this; }
            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage) { update.UpdatedPngCoverImage = newPngCoverImage; return this; }
            public SavedGameMetadataUpdate Build() { return update; }
        }
    }
}

// types that the plugin fragments in src only name
namespace GooglePlayGames.BasicApi.Multiplayer { public class Invitation { } public class TurnBasedMatch { } }
namespace GooglePlayGames.BasicApi.Nearby { public class EndpointDetails { } }
namespace GooglePlayGames.Native { }
namespace GooglePlayGames.Native.PInvoke { class PlatformConfiguration { } }
namespace Com.Google.Android.Gms.Common.Api { public class Status { } public class PendingResult<R> { } public class GoogleApiClient { } }
namespace Com.Google.Android.Gms.Games.Stats { public class Stats_LoadPlayerStatsResultObject { } public class PlayerStats { } }

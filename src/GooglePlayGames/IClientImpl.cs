/*
 * Platform hooks: build a platform configuration, build a token client for a player id, and fetch
 * player stats for a native API client pointer through a status-and-stats callback.
 */
using System;
using UnityEngine;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration();

        TokenClient CreateTokenClient(string playerId, bool reset);

        void GetPlayerStats(IntPtr apiClientPtr, Action<BasicApi.CommonStatusCodes, BasicApi.PlayerStats> callback);
    }
}

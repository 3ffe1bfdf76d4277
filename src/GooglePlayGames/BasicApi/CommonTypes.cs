/*
 * Declares the invitation-received callback and the choice between cached-or-network reads and
 * network-only reads.
 */
namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(
        GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);

    public enum DataSource
    {
        ReadCacheOrNetwork, ReadNetworkOnly
    }
}

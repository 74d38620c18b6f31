/*
 * Numbers the client's requests from 1 upward: each member without a value is one more than the
 * one before it, so ClientLogin is 2, ClientGetPlayerData is 6 and ClientRandomVirtualHead is 24.
 */
namespace Dravetix.Protocol
{
    /// <summary>
    /// Request opcodes, written as a ushort at the head of each client request.
    /// </summary>
    public enum ColorRoadOpcode : ushort
    {
        /// <summary>
        /// Inserting or reordering a member shifts the value of every later one, which changes the
        /// number sent for those requests.
        /// </summary>
        ClientCreateAccount = 1,
        ClientLogin,
        ClientLoggout,
        ClientSetUsername,
        ClientSetIcon,
        ClientGetPlayerData,
        ClientGetInventoryData,
        ClientGetStateData,
        ClientGameOverSettlement,
        ClientUnlockItems,
        ClientSelectPlayerAvatar,
        ClientClaimNormalReward,
        ClientSetTutorialState,
        ClientGetTutorialState,
        ClientSetTutorialFlag,
        ClientGetTutorialFlag,
        ClientChangePlayerFlag,
        ClientSoloGameOverSettlement,
        ClientBattleRoyaleStatistic,
        ClientClaimDailyReward,
        ClientClaimTermlyReward,
        ClientRefreshTermlyState,
        ClientRefreshDailyFirstGame,
        ClientRandomVirtualHead,
    }
}

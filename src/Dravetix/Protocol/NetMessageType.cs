namespace Dravetix.Protocol
{
    /// <summary>
    /// Message type ids of the game server's replies and pushes, read by ClientService. They stay
    /// below the ids that ClientNetworkService registers, so both tables can share one dispatcher.
    /// </summary>
    public enum NetMessageType : ushort
    {
        NotifyError = 1,
        ReplyCreateAccount,
        ReplyLogin,
        ReplyLogout,
        ReplySetUsername,
        ReplySetUserIcon,
        PushPlayerData,
        PushInventoryData,
        PushStateData,
        ReplyGameOverSettlement,
        ReplyUnlockItems,
        ReplySelectPlayerAvatar,
        ReplyClaimNormalReward,
        ReplySetTutorialState,
        ReplyGetTutorialState,
        ReplySetTutorialFlag,
        ReplyGetTutorialFlag,
        ReplyChangePlayerFlag,
        ReplySoloGameOverSettlement,
        ReplyBattleRoyaleStatistic,
        ReplyClaimDailyReward,
        ReplyClaimTermlyReward,
        ReplyRefreshTermlyState,
        ReplyRandomVirtualHead,
    }
}

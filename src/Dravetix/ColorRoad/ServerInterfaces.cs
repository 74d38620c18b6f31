namespace Dravetix.ColorRoad
{
    /// <summary>
    /// A server the game runs against, chosen by ServerManager and pumped every frame.
    /// </summary>
    public interface IServer
    {
        void Init();
        void Update();
        void Shutdown();
    }

    /// <summary>
    /// The game server's requests; replies come back through ClientService's events.
    /// </summary>
    public interface IServerService
    {
        void CreateAccount(string username, string password);
        void Login(string username, string password);
        void Logout();
        void SetUsername(string username);
        void SetUserIcon(string icon);
        void GetPlayerData();
        void GetInventoryData();
        void GetStateData();
        void GameOverSettlement(int rank);
        void UnlockItems(string itemID, ItemType itemType, int count);
        void SelectPlayerAvatar(string itemId);
        void ClaimNormalReward(int count);
        void SetTutorialState(int stateCount);
        void GetTutorialState();
        void SetTutorialFlag(uint flag);
        void GetTutorialFlag();
        void ChangePlayerFlag(string flagName);
        void SoloGameOverSettlement(int progressID);
        void BattleRoyaleStatistic(int rankID);
        void ClaimDailyReward();
        void ClaimTermlyReward(string itemID, ItemType itemType, int count);
        void RefreshTermlyState();
        void RefreshDailyFirstGameState();
        void RandomVirtualHead();
    }

    /// <summary>
    /// The online session's requests; replies come back through ClientNetworkService's events.
    /// </summary>
    public interface IServerNetworkService
    {
        void Login(AccountArgs args);
        void Logout();
        void Reconnect(ReconnectArgs args);
        void GetGameStateData();
        void GetAccountData();
        void GetMailboxData();
        void GetSocialData();
        void GetPopup();
        void DownloadCloudDocument();
        void UploadCloudDocument(CloudDocumentPackage package);
        void SyncCloudDocument(CloudPatchPackage package);
    }
}

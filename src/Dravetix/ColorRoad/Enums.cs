namespace Dravetix.ColorRoad
{
    public enum ServerMode
    {
        RemoteServer,
        LocalServer
    }

    public enum AccountResult
    {
        Success,
        InvalidUsername
    }

    public enum LoginResult
    {
        Success
    }

    public enum LoginType
    {
        DeviceID
    }

    public enum ServerError
    {
    }

    public enum GameStateResult
    {
        Success
    }

    public enum SettlementResult
    {
        Success,
        InvalidID,
        Faild
    }

    public enum InventoryResult
    {
        Success,
        AlreadyBought,
        InvalidItemID,
        InvalidItemType,
        InvalidPayment,
        NotEnoughGold
    }

    public enum SelectionResult
    {
        Success,
        InvalidID
    }

    public enum MissionResult
    {
        Success
    }

    public enum DailyRewardResult
    {
        Success,
        AlreadyClaimed,
        AlreadyGainedAvatar
    }

    public enum DailyRewardState
    {
        None,
        AlreadyClaimed
    }

    public enum DailyRewardType
    {
        Currency,
        Avatar
    }

    public enum MailResult
    {
        Success
    }

    public enum ServiceMailResult
    {
        Success
    }

    public enum CloudStorageResult
    {
        Success,
        Failed
    }

    public enum ItemType
    {
        Currency,
        Avatar,
        SceneAssets,
        GameScene,
        Building,
        Car,
        Equipment,
        Person
    }

    public enum UnlockType
    {
        None,
        Default,
        Free,
        Currency,
        Ad
    }

    public enum CurrencyType
    {
        Gold,
        Soul,
        CNY
    }

    public enum AdCategory
    {
        Reward,
        MainMenuBanner,
        ChangeName,
        StartGemePowerUp,
        PauseGame,
        BackGame,
        ExitGame,
        LevelSuccess,
        LevelFail,
        Revive
    }

    public enum AdsType
    {
        Video,
        Banner
    }

    public enum KPIType
    {
        ViewRewardVideo
    }

    public enum TermlyState
    {
        New,
        OnTime,
        OverTime
    }

    public enum LadderTournamentGroup
    {
    }

    public enum GameAssetState
    {
        Building,
        Car,
        Plant,
        People
    }

    public enum MenuSwitch
    {
        None,
        ReadyMenu,
        AlarmMenu,
        DeathMenu,
        GameOverMenu,
        WinnerEffect
    }

    public enum LevelState
    {
        OneStar,
        TwoStar,
        ThreeStar
    }

    public enum MissionState
    {
        Uncompleted,
        Completed
    }

    /// <summary>
    /// How a tutorial node's value counts toward its step's target: each use adds to it, or the
    /// value read replaces it.
    /// </summary>
    public enum KPICompleteFunction
    {
        Accumulate,
        Replace
    }

    /// <summary>
    /// The forced tutorial's stages in the order they are played; the saved tutorial state is the
    /// stage reached, MaxCount once all are done.
    /// </summary>
    public enum GuideStageType
    {
        None = -1,
        FirstGame,
        MaxCount
    }

    public enum GuideStepType
    {
        ClickSoloGame,
        ClickStartGame,
        MoveHole,
        GrowHole,
        ClickDoubleReward
    }

    /// <summary>
    /// One bit per condition tutorial; the saved tutorial flag holds the bits of the save points
    /// reached.
    /// </summary>
    [System.Flags]
    public enum ConditionTutorialStage
    {
        DoubleReward = 1
    }

    public enum StepImportance
    {
        Normal,
        Low
    }
}

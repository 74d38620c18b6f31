/*
 * Data-bound view model for the battle-royale HUD and result screen. Settable properties go
 * through SetProperty with their own names so bound views refresh. RankInfo and ShowSettleFX are
 * computed, so OnEnterRoyaleStatistic announces them with NotifyPropertyChanged. Kill banners come
 * from ShowKillInfo or ShowKillHeadInfo and are hidden after killInfoDuration by one shared
 * coroutine. GetCurrentAttackWeight turns the time since Awake into the 0-to-1 weight that robots
 * use to scale aggression. OnEnterRoyaleStatistic fills in rank and rewards, reports the rank to
 * the server and opens the statistics menu.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Dravetix.Platform.Android;
using System.Collections;
using UnityEngine;

public class BattleRoyaleViewModel : BindableMonoBehaviour {

    /// <summary>
    /// One of these strings becomes KillInfo when an override rank of 1 is given.
    /// </summary>
    public static string[] RankTopHint = {
           "只问一句,还有谁?",
           "天天吃鸡,天天开心!"
       };

    /// <summary>
    /// Seconds after Awake at which the attack weight reaches 1.
    /// </summary>
    public float battleRoyaleTime = 150;

    public float killInfoDuration = 2;

    bool enableKillInfo;
    Coroutine viewTask;
    
    // exposed properties
    public int HoleCount {
        get { return holeCount; }
        set { SetProperty(ref holeCount, value, "HoleCount"); }
    }
    public bool EnableBattleKill {
        get { return enableBattleKill; }
        set { SetProperty(ref enableBattleKill, value, "EnableBattleKill"); }
    }
    public string BattleKillInfo {
        get { return battleKillInfo; }
        set { SetProperty(ref battleKillInfo, value, "BattleKillInfo"); }
    }

    public string KillerHeadIcon
    {
        get { return killerHeadIcon; }
        set { SetProperty(ref killerHeadIcon, value, "KillerHeadIcon"); }
    }
    public string KilledHeadIcon
    {
        get { return killedHeadIcon; }
        set { SetProperty(ref killedHeadIcon, value, "KilledHeadIcon"); }
    }

    public bool KillerIsFlagHead
    {
        get { return killerIsFlagHead; }
        set { SetProperty(ref killerIsFlagHead, value, "KillerIsFlagHead"); }
    }
    public bool KilledIsFlagHead
    {
        get { return killedIsFlagHead; }
        set { SetProperty(ref killedIsFlagHead, value, "KilledIsFlagHead"); }
    }

    public bool KillerIsTornado
    {
        get { return killerIsTornado; }
        set { SetProperty(ref killerIsTornado, value, "KillerIsTornado"); }
    }
    public bool KilledIsTornado
    {
        get { return killedIsTornado; }
        set { SetProperty(ref killedIsTornado, value, "KilledIsTornado"); }
    }

    /// <summary>
    /// Wraps the rank in a rich-text colour tag: green for rank 1, white otherwise. It has no
    /// setter, so changes must be announced by name.
    /// </summary>
    public string RankInfo {
        get {
            if (rank == 1)
                return string.Format("<color=#00FF00>{0}</color>", rank);
            return string.Format("<color=#FFFFFF>{0}</color>", rank);
        }
    }
    public string KillInfo {
        get { return killInfo; }
        set { SetProperty(ref killInfo, value, "KillInfo"); }
    }
    public int GoldCount {
        get { return goldCount; }
        set { SetProperty(ref goldCount, value, "GoldCount"); }
    }
    public int ExpCount {
        get { return expCount; }
        set { SetProperty(ref expCount, value, "ExpCount"); }
    }
    public int Rank {
        get { return rank; }
        set { SetProperty(ref rank, value, "Rank"); }
    }

    public BooleanEvent FlyTrigger {
        get { return flyTrigger; }
        set { SetProperty(ref flyTrigger, value, "FlyTrigger"); }
    }
    BooleanEvent flyTrigger = new BooleanEvent();

    public bool DoubleRewardClaim {
        get { return doubleRewardClaim; }
        set { SetProperty(ref doubleRewardClaim, value, "DoubleRewardClaim"); }
    }

    /// <summary>
    /// True for any rank of 3 or below. It is derived from Rank, so it is announced by name after
    /// the rank is set.
    /// </summary>
    public bool ShowSettleFX
    {
        get
        {
            return Rank <= 3;
        }
    }
    // game seesion properties
    float startTime;
    bool doubleRewardClaim;
    int rank;
    int goldCount;
    int expCount;
    string killInfo;
    string battleKillInfo;
    bool enableBattleKill;
    int holeCount;

    //Kill Head
    string killerHeadIcon;
    string killedHeadIcon;
    bool killerIsFlagHead;
    bool killedIsFlagHead;
    bool killerIsTornado;
    bool killedIsTornado;

    // action
    public ICommand DoubleReward { get; private set; }
    public ICommand ExitGame { get; private set; }

    static BattleRoyaleViewModel instance;
    /// <summary>
    /// Falls back to a scene search when no instance is stored, and logs if none is found; callers
    /// can still receive null.
    /// </summary>
    public static BattleRoyaleViewModel Instance {
        get {
            if (!instance) {
                instance = GameObject.FindObjectOfType(typeof(BattleRoyaleViewModel)) as BattleRoyaleViewModel;
                if (!instance)
                    Debug.Log("Can not find BattleRoyaleViewModel instance");
            }
            return instance;
        }
    }

    void Awake() {
        // GetCurrentAttackWeight measures elapsed time from startTime.
        instance = this;
        startTime = Time.time;
    }

    void OnDisable() {
        // Clearing the instance makes the next Instance access search the scene again.
        instance = null;
    }

    void Start() {
        // Commands are created here, so they are null before Start runs.
        DoubleReward = new RelayCommand(DoubleRewardAction);
        ExitGame = new RelayCommand(() => {
            SceneLoaderManager.LoadScene("MainMenu");
        });
        BindingManager.Instance.AddSource(this, "BattleRoyaleViewModel");
    }

    void OnDestroy() {
        BindingManager.Instance.RemoveSource(this);
    }

    /// <summary>
    /// Does nothing once the reward is claimed. Only a Finished ad sends analytics, posts the KPI,
    /// grants the double reward and marks it claimed; a failed ad leaves it claimable.
    /// </summary>
    void DoubleRewardAction() {
        if (doubleRewardClaim)
            return;

        AdvertisementItem adItem = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.Revive);
        AdvertisementManager.Instance.Show(adItem.AdSceneID, adItem.ItemAdsType, (result) => {
            switch (result) {
                case AdsResult.Finished:
                    AnalyticsManager.Instance.SendEvent("DoubleRewardAD");

                    LocalServerService.Instance.objectiveManager.PostEvent(KPIType.ViewRewardVideo, 1);
                    
                    ConfirmDoubleReward();
                    DoubleRewardClaim = true;
                    break;
                case AdsResult.Fail:
                    break;
            }
        });
    }

    /// <summary>
    /// Triggers the card-fly effect and reports the rank to the server again.
    /// </summary>
    void ConfirmDoubleReward() {
        // 飞卡片
        FlyTrigger.Invoke(true);
        // server
        ClientService.Instance.ServerService.BattleRoyaleStatistic(rank);
    }

    IEnumerator DelayCloseKillInfo()
    {
        yield return new WaitForSeconds(killInfoDuration);
        EnableBattleKill = false;
    }

    public static string GetRandomTopHint() {
        int index = Random.Range(0, RankTopHint.Length);
        return RankTopHint[index];
    }

    /// <summary>
    /// Example: with battleRoyaleTime 150, 75 s after Awake gives 0.5, and from 150 s on the weight
    /// stays at 1.
    /// </summary>
    public float GetCurrentAttackWeight() {
        float current = Time.time - startTime;
        return Mathf.Min(1, current / battleRoyaleTime);
    }

    public void ShowKillInfo(string killer, string killed)
    {
        // Stops the previous hide timer so the new banner gets the full killInfoDuration.
        if (viewTask != null)
            StopCoroutine(viewTask);

        BattleKillInfo = string.Format("{0}<color=white>吞食了</color>{1}", killer, killed);
        EnableBattleKill = true;

        viewTask = StartCoroutine(DelayCloseKillInfo());
    }

    public void ShowKillHeadInfo(string killer, string killed, bool killerIsFlagHead, bool killedIsFlagHead,
        bool killerIsTornado, bool killedIsTornado)
    {
        // Shares the hide coroutine with ShowKillInfo, so a later call of either method extends
        // the banner.
        if (viewTask != null)
            StopCoroutine(viewTask);

        KillerHeadIcon = killer;
        KilledHeadIcon = killed;
        KillerIsFlagHead = killerIsFlagHead;
        KilledIsFlagHead = killedIsFlagHead;
        KillerIsTornado = killerIsTornado;
        KilledIsTornado = killedIsTornado;

        EnableBattleKill = true;

        viewTask = StartCoroutine(DelayCloseKillInfo());
    }

    public void OnEnterRoyaleStatistic(string killInfo, int overrideRank = 0) {
        AdvertisementItem adItem = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.Revive);
        // Marks the reward as already claimed when no reward video is available, which leaves
        // nothing to claim.
        DoubleRewardClaim = !AdvertisementManager.Instance.IsRewardVideoAvailable(adItem.AdSceneID);

        {
            WBServiceProvider.Instance.OpenAds(GameDataSet.Instance.GetAdvertisementItemData(AdCategory.LevelFail).AdSceneID);
        }

        // An overrideRank of 0 means the rank is the number of holes still registered. A nonzero
        // override other than 1 leaves KillInfo unchanged.
        if (overrideRank != 0)
        {
            Rank = overrideRank;
            if (rank == 1)
                KillInfo = GetRandomTopHint();
        }
        else
        {
            Rank = LevelItemManager.Instance.holesContainer.Count;
            KillInfo = killInfo;
        }

        // Rank must be set first, since RankInfo reads it.
        NotifyPropertyChanged("RankInfo");

        var dictionary = GameDataSet.Instance.royaleRewardDataDictionary;
        // Rewards change only when the rank has an entry; otherwise the previous gold and
        // experience remain.
        if (dictionary.ContainsKey(rank)) {
            GameRewardData data = dictionary[rank];
            GoldCount = data.CurrencyReward;
            ExpCount = data.ExperienceReward;
        }

        RewardGetter.Instance.SetRankRewardInfo(1, ExpCount, GoldCount);

        ClientService.Instance.ServerService.BattleRoyaleStatistic(rank);

        MessageBoxManager.Instance.Open("RoyaleStatisticMenu", ScreenPanelsContainer.DummyMsgBoxArgs);

        // Announced last so the effect sees the final rank.
        NotifyPropertyChanged("ShowSettleFX");
    }
}

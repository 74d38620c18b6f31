using System.Collections.Generic;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using UnityEngine;

/// <summary>
/// The round's score board: a PlayerInfoModel row per hole, ranked by score through its collection
/// view, with the leader wearing LevelItemManager's medal. At time-up it settles the player's rank:
/// in a normal round through GameOverSettlement, with a PlayerRewardModel row per hole for the
/// results.
/// </summary>
public class ScoreViewModel : BindableMonoBehaviour
{
    public const string BindName = "ScoreViewModel";

    /// <summary>
    /// The player's hole, set by BlackHoleCreater.
    /// </summary>
    public PlayerController player;

    private ObservableList<PlayerInfoModel> playerInfoList = new ObservableList<PlayerInfoModel>();
    private Dictionary<string, PlayerInfoModel> playerInfoDictionary = new Dictionary<string, PlayerInfoModel>();
    private CollectionView rankView;
    private ObservableList<PlayerRewardModel> rewardList;
    private PlayerRewardModelWrapper playerReward;

    private string playerName;
    private string playerHeadIcon;
    private bool playerIsFlagHead;
    private int playerLevel;
    private int playerScore;
    private int playerRank;
    private string leader;

    private static ScoreViewModel instance;

    public static ScoreViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ScoreViewModel)) as ScoreViewModel;
                if (!instance)
                {
                    Debug.Log("Can not find ScoreViewModel instance");
                }
            }
            return instance;
        }
    }

    public ObservableList<PlayerInfoModel> PlayerInfoList
    {
        get { return playerInfoList; }
    }

    public ObservableList<PlayerRewardModel> RewardList
    {
        get { return rewardList; }
        set { SetProperty(ref rewardList, value, "RewardList"); }
    }

    /// <summary>
    /// The player's own row of the results.
    /// </summary>
    public PlayerRewardModelWrapper PlayerReward
    {
        get { return playerReward; }
        set { SetProperty(ref playerReward, value, "PlayerReward"); }
    }

    public string PlayerName
    {
        get { return playerName; }
    }

    public string PlayerHeadIcon
    {
        get { return playerHeadIcon; }
    }

    /// <summary>
    /// Whether the player's icon is a flag rather than a head.
    /// </summary>
    public bool PlayerIsFlagHead
    {
        get { return playerIsFlagHead; }
    }

    public int PlayerLevel
    {
        get { return playerLevel; }
        set { SetProperty(ref playerLevel, value, "PlayerLevel"); }
    }

    public int PlayerScore
    {
        get { return playerScore; }
        set { SetProperty(ref playerScore, value, "PlayerScore"); }
    }

    public int PlayerRank
    {
        get { return playerRank; }
        set { SetProperty(ref playerRank, value, "PlayerRank"); }
    }

    void Awake()
    {
        instance = this;
        rankView = new CollectionView(playerInfoList);
        rankView.Sort = SortByScore;
    }

    void Start()
    {
        BindingManager.Instance.AddSource(this, BindName);
    }

    void OnDisable()
    {
        instance = null;
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    public void SetPlayerInfo(string name, string headIcon, bool isFlagHead, int level, int score)
    {
        playerName = name;
        playerHeadIcon = headIcon;
        playerIsFlagHead = isFlagHead;
        NotifyPropertyChanged("PlayerName");
        NotifyPropertyChanged("PlayerHeadIcon");
        NotifyPropertyChanged("PlayerIsFlagHead");
        PlayerLevel = level;
        PlayerScore = score;
    }

    public void AddBalckHoleInfo(string name, string headIcon, bool isFlagHead, int level, int score, int rank, bool isPlayer)
    {
        var model = new PlayerInfoModel();
        model.PlayerIndentifier = name;
        model.PlayerName = name;
        model.HeadIcon = headIcon;
        model.IsFlagHead = isFlagHead;
        model.Level = level;
        model.Score = score;
        model.IsPlayer = isPlayer;
        model.RankNumber = rank;
        playerInfoDictionary.Add(name, model);
        playerInfoList.Add(model);
        RefreshRank();
    }

    /// <summary>
    /// A hole of the board ate something: its score grows by the exp gained and its level follows.
    /// Holes the board does not list are left out.
    /// </summary>
    public void UpdateBalckHoleInfo(string name, int exp, int level)
    {
        PlayerInfoModel model;
        if (name == null || !playerInfoDictionary.TryGetValue(name, out model))
            return;

        model.Score += exp;
        model.Level = level;
        if (model.IsPlayer)
        {
            PlayerScore = model.Score;
            PlayerLevel = level;
        }
        RefreshRank();
    }

    /// <summary>
    /// The final ranks. A normal round settles the player's rank with the server, keeps the rank
    /// reward for the main menu and fills the results.
    /// </summary>
    public void GetSettlementRank(LevelMode mode)
    {
        RefreshRank();
        if (mode != LevelMode.Normal)
            return;

        var rewards = new ObservableList<PlayerRewardModel>();
        PlayerRewardModel own = null;
        foreach (PlayerInfoModel item in rankView)
        {
            var data = GameDataSet.Instance.gameRewardDataDictionary.ContainsKey(item.RankNumber)
                ? GameDataSet.Instance.gameRewardDataDictionary[item.RankNumber]
                : null;
            var reward = new PlayerRewardModel();
            reward.PlayerName = item.PlayerIndentifier;
            reward.HeadIcon = item.HeadIcon;
            reward.IsFlagHead = item.IsFlagHead;
            reward.Score = item.Score;
            reward.RankNumber = item.RankNumber;
            reward.ExpNumber = data == null ? 0 : data.ExperienceReward;
            reward.RewardNumber = data == null ? 0 : data.CurrencyReward;
            rewards.Add(reward);
            if (item.IsPlayer)
                own = reward;
        }
        RewardList = rewards;
        PlayerReward = new PlayerRewardModelWrapper(own);

        RewardGetter.Instance.SetRankRewardInfo(PlayerRank, own.ExpNumber, own.RewardNumber);
        ClientService.Instance.ServerService.GameOverSettlement(PlayerRank);
    }

    /// <summary>
    /// The medal goes to the best-ranked hole still in the round: an eliminated hole keeps its row
    /// but has left LevelItemManager.
    /// </summary>
    private void RefreshRank()
    {
        rankView.Refresh();
        var holes = LevelItemManager.Instance.holesContainer;
        PlayerInfoModel top = null;
        foreach (var item in playerInfoList)
        {
            if (item.IsPlayer)
                PlayerRank = item.RankNumber;
            bool inRound = holes == null || holes.Exists(hole => hole.playerName == item.PlayerIndentifier);
            if (inRound && (top == null || item.RankNumber < top.RankNumber))
                top = item;
        }

        if (top != null && top.PlayerIndentifier != leader)
        {
            leader = top.PlayerIndentifier;
            LevelItemManager.Instance.UpdateTopHoleMedal(leader);
        }
    }

    /// <summary>
    /// Higher score first; the view numbers the rows, which sets their ranks.
    /// </summary>
    private int SortByScore(object left, object right)
    {
        return ((PlayerInfoModel)right).Score.CompareTo(((PlayerInfoModel)left).Score);
    }
}

/*
 * Holds the bindable state of a black hole follow menu: a score line, a list of per-player black
 * hole entries, and a kill hint. The kill hint is either text or a killer and killed head pair.
 * Callers push data through the public methods, each property setter notifies bindings through
 * SetProperty, and CurrentType tells the view which hint form to show. The static Instance is set
 * in Awake and cleared in OnDisable, while binding registration runs from Start to OnDestroy.
 */
using Dravetix.DataBinding;
using UnityEngine;

public class FollowBlackHoleMenuViewModel : BindableMonoBehaviour
{
    string scoreText;

    string blackHoleScoreText;
    bool isShowBlackHoleScore;

    /// <summary>
    /// Created in Awake, so entries can be added only after Awake has run. Nothing in this class
    /// removes them.
    /// </summary>
    ObservableList<FollowBlackHoleItemModel> playersItemList;

    string killerHead;
    string killedHead;

    bool killerIsFlagHead;
    bool killedIsFlagHead;

    KillHintType currentType;

    public string ScoreText
    {
        get { return scoreText; }
        set { SetProperty(ref scoreText, value, "ScoreText"); }
    }

    public string BlackHoleScoreText
    {
        get { return blackHoleScoreText; }
        set { SetProperty(ref blackHoleScoreText, value, "BlackHoleScoreText"); }
    }

    public bool IsShowBlackHoleScore
    {
        get { return isShowBlackHoleScore; }
        set { SetProperty(ref isShowBlackHoleScore, value, "IsShowBlackHoleScore"); }
    }

    public string KillerHead
    {
        get { return killerHead; }
        set { SetProperty(ref killerHead, value, "KillerHead"); }
    }

    public string KilledHead
    {
        get { return killedHead; }
        set { SetProperty(ref killedHead, value, "KilledHead"); }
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

    public KillHintType CurrentType
    {
        get { return currentType; }
        set { SetProperty(ref currentType, value, "CurrentType"); }
    }

    public ObservableList<FollowBlackHoleItemModel> PlayersItemList
    {
        get { return playersItemList; }
    }

    private const string BindName = "FollowBlackHoleMenuViewModel";

    static FollowBlackHoleMenuViewModel instance;
    /// <summary>
    /// Falls back to a scene search and logs when none is found, in which case it returns null.
    /// </summary>
    public static FollowBlackHoleMenuViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(FollowBlackHoleMenuViewModel)) as FollowBlackHoleMenuViewModel;
                if (!instance)
                {
                    Debug.Log("Can not find FollowBlackHoleMenuViewModel instance");
                }
            }
            return FollowBlackHoleMenuViewModel.instance;
        }
    }

    void Awake()
    {
        instance = this;
        playersItemList = new ObservableList<FollowBlackHoleItemModel>();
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

    #region 数据处理

    public void SetScoreText(string score)
    {
        // A score of "120" is shown as "+ 120".
        ScoreText = "+ " + score;
    }

    /// <summary>
    /// Appends a new entry on every call; repeated names are not merged.
    /// </summary>
    public void AddPlayerBalckHoleInfo(string blackHoleName, int blackHoleLevel, string blackHoleIconBg, int starCount)
    {
        FollowBlackHoleItemModel model = new FollowBlackHoleItemModel
        {
            BlackHoleName = blackHoleName,
            BlackHoleLevel = blackHoleLevel,
            BlackHoleIconBg = blackHoleIconBg,
            StarCount = starCount
        };

        playersItemList.Add(model);
    }

    #endregion

    #region 显示数据内容信息

    /// <summary>
    /// The hint type is switched to Text before the score is shown and its text set.
    /// </summary>
    public void ShowScoreTextInfo(string scoreInfo)
    {
        CurrentType = KillHintType.Text;
        IsShowBlackHoleScore = true;
        BlackHoleScoreText = scoreInfo;
    }

    /// <summary>
    /// Only visibility is cleared; the text and CurrentType keep their last values.
    /// </summary>
    public void HideScoreTextInfo()
    {
        IsShowBlackHoleScore = false;
    }

    /// <summary>
    /// Switches the hint to head icons without touching IsShowBlackHoleScore, so a shown score text
    /// stays visible until hidden.
    /// </summary>
    public void ShowKillHeadInfo(string killerHead, string killedHead, bool killerIsFlag, bool killedIsFlag)
    {
        CurrentType = KillHintType.HeadIcon;

        KillerHead = killerHead;
        KilledHead = killedHead;

        KillerIsFlagHead = killerIsFlag;
        KilledIsFlagHead = killedIsFlag;
    }

    #endregion

    /// <summary>
    /// Selects which kill hint form the view displays.
    /// </summary>
    public enum KillHintType
    {
        Text,
        HeadIcon,
    }
}

/*
 * Bindable record of one player's result and reward: score, rank, experience and reward amounts,
 * display name and icon names. Every setter goes through SetProperty. RankNumber also calls the
 * internal OnRankChanged callback and raises ShowIcon, which is computed from the rank rather than
 * stored.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using System;
public class PlayerRewardModel : BindableObject
{
    /// <summary>
    /// This enum is the class's own, separate from PlayerInfoModel.Rank although the members match.
    /// </summary>
    public enum Rank
    {
        None,
        First,
        Second,
        Third
    }

    int score;
    int rankNumber;
    int expNumber;
    int rewardNumber;
    string playerName;
    string rankIcon;
    string expIcon;
    string rewardBg;
    bool isShowIcon;

    string headIcon;
    bool isFlagHead;

    /// <summary>
    /// Optional callback run after each rank change that SetProperty accepts; null means no
    /// listener.
    /// </summary>
    internal Action OnRankChanged;

    public PlayerRewardModel()
    {

    }

    public int Score
    {
        get
        {
            return score;
        }
        set
        {
            SetProperty(ref score, value);
        }
    }

    public int RankNumber
    {
        get
        {
            return rankNumber;
        }
        set
        {
            // When SetProperty returns false, neither the callback nor the ShowIcon notice fires.
            if (!SetProperty(ref rankNumber, value))
                return;
            // The callback runs before ShowIcon is raised, so it already sees the new RankNumber
            // while ShowIcon listeners are notified after it.
            if (OnRankChanged != null)
            {
                OnRankChanged();
            }
            NotifyPropertyChanged("ShowIcon");
        }
    }

    public int ExpNumber
    {
        get
        {
            return expNumber;
        }
        set
        {
            SetProperty(ref expNumber, value);
        }
    }

    public int RewardNumber
    {
        get
        {
            return rewardNumber;
        }
        set
        {
            SetProperty(ref rewardNumber, value);
        }
    }

    public string PlayerName
    {
        get
        {
            return playerName;
        }
        set
        {
            SetProperty(ref playerName, value);
        }
    }

    public string RankIcon
    {
        get
        {
            return rankIcon;
        }
        set
        {
            SetProperty(ref rankIcon, value);
        }
    }

    public string ExpIcon
    {
        get
        {
            return expIcon;
        }
        set
        {
            SetProperty(ref expIcon, value);
        }
    }

    public string RewardBg
    {
        get
        {
            return rewardBg;
        }
        set
        {
            SetProperty(ref rewardBg, value);
        }
    }

    public Rank ShowIcon
    {
        get
        {
            // Ranks 1, 2 and 3 give First, Second and Third; every other value, 0 included, gives
            // None, which is also what a fresh model reports.
            switch (RankNumber)
            {
                case 1:
                    return Rank.First;
                case 2:
                    return Rank.Second;
                case 3:
                    return Rank.Third;
                default:
                    return Rank.None;
            }
        }
    }

    public string HeadIcon
    {
        get
        {
            return headIcon;
        }
        set
        {
            SetProperty(ref headIcon, value);
        }
    }

    public bool IsFlagHead
    {
        get { return isFlagHead; }
        set { SetProperty(ref isFlagHead, value); }
    }
}

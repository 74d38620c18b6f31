/*
 * Bindable row for one player in a ranked list. Setting RankNumber rewrites PlayerName as rich
 * text colored by rank and by whether the name contains ScoreViewModel's PlayerName, then raises
 * ShowIcon, which is derived from the rank. Index is the zero-based form of the same rank.
 */
using UnityEngine;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
public class PlayerInfoModel : BindableObject, ICollectionViewItem
{
    public enum Rank
    {
        None,
        First,
        Second,
        Third
    }

    internal string PlayerIndentifier;
    string playerName;
    int score;
    int rankNumber;
    string rankIcon;

    Rank showIcon;
    int level;
    string headIcon;

    bool isFlagHead;
    bool isPlayer;

    public PlayerInfoModel()
    {

    }

    public int Level
    {
        get { return level; }
        set
        {
            SetProperty(ref level, value);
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
            // Nothing is rewritten when SetProperty returns false for the new rank.
            if (!SetProperty(ref rankNumber, value))
                return;
            // Worked cases: for the local player, rank 3 gets the color for ranks 2 to 5, rank 1
            // gets the rank-1 color, and rank 6 or more, or 0 and below, leaves the name as it is.
            // Any other player gets the rank-1 color at rank 1 and a third color otherwise.
            if(playerName.Contains(ScoreViewModel.Instance.PlayerName))
            {
                if(rankNumber <= 5 && rankNumber > 1)
                {
                    // GetPlayerName strips any earlier color tag first, so repeated rank changes
                    // replace the tag instead of nesting it.
                    var name = GetPlayerName(PlayerName);
                    PlayerName = string.Format("<color=#FFFF00>{0}</color>",name);
                }
                else if(rankNumber == 1)
                {
                    var name = GetPlayerName(playerName);
                    PlayerName = string.Format("<color=#00FF00>{0}</color>",name);
                }
            }
            else if(rankNumber == 1)
            {
                var name = GetPlayerName(playerName);
                PlayerName = string.Format("<color=#00FF00>{0}</color>", name);
            }
            else
            {
                var name = GetPlayerName(playerName);
                PlayerName = string.Format("<color=#FFFFFF>{0}</color>", name);
            }
            // The ShowIcon getter derives its value from RankNumber, so it is raised here whenever
            // the rank changes.
            NotifyPropertyChanged("ShowIcon");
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

    public Rank ShowIcon
    {
        get
        {
            // Ranks 1 to 3 map to First, Second and Third; 0, negatives and anything above 3 give
            // None.
            switch(RankNumber)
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
        set
        {
            SetProperty(ref showIcon, value);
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

    public bool IsPlayer {
        get
        {
            return isPlayer;
        }
        set
        {
            SetProperty(ref isPlayer, value);
        }
    }

    /// <summary>
    /// Index 0 corresponds to rank 1. Setting Index goes through RankNumber, so the name recoloring
    /// and the ShowIcon notice still run.
    /// </summary>
    public int Index { get { return rankNumber - 1; } set { RankNumber = value + 1; } }

    /// <summary>
    /// Returns the text between the first '&gt;' and the last '&lt;' when str contains
    /// "&lt;color", so "&lt;color=#FFFFFF&gt;abc&lt;/color&gt;" gives "abc". Text without
    /// "&lt;color" comes back unchanged.
    /// </summary>
    public string GetPlayerName(string str)
    {
        if (!str.Contains("<color"))
            return str;
        return str.Substring(str.IndexOf(">") + 1, str.LastIndexOf("<") - str.IndexOf(">") - 1);
    }
    
}

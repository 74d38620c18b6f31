/*
 * Presents a PlayerRewardModel to bindings through read-only mirrors of its properties, so the
 * source underneath can be swapped without rebinding. ReplaceSource moves the change subscription
 * to the new source and then announces that all properties changed. Each change on the source is
 * re-raised here under the same property name.
 */
using UnityEngine;
using Dravetix.DataBinding;
using Dravetix.ColorRoad;
public class PlayerRewardModelWrapper : BindableObject
{
    PlayerRewardModel sourceModel;
    bool isDummySource;

    public PlayerRewardModelWrapper(PlayerRewardModel source)
    {
        ReplaceSource(source);
    }

    public int Score
    {
        get
        {
            return sourceModel.Score;
        }
    }

    public int RankNumber
    {
        get
        {
            return sourceModel.RankNumber;
        }
    }

    public int ExpNumber
    {
        get
        {
            return sourceModel.ExpNumber;
        }
    }

    public int RewardNumber
    {
        get
        {
            return sourceModel.RewardNumber;
        }
    }

    public string PlayerName
    {
        get
        {
            return sourceModel.PlayerName;
        }
    }

    public string RankIcon
    {
        get
        {
            return sourceModel.RankIcon;
        }
    }

    public string ExpIcon
    {
        get
        {
            return sourceModel.ExpIcon;
        }
    }

    public string RewardBg
    {
        get
        {
            return sourceModel.RewardBg;
        }
    }

    public PlayerRewardModel.Rank ShowIcon
    {
        get
        {
            return sourceModel.ShowIcon;
        }
    }

    public string HeadIcon
    {
        get
        {
            return sourceModel.HeadIcon;
        }
    }

    public bool IsFlagHead
    {
        get { return sourceModel.IsFlagHead; }
    }

    /// <summary>
    /// Adapter with the two-argument handler shape of PropertyChanged. Forwarding the name works
    /// because every mirrored property has the same name as its source property.
    /// </summary>
    void NotifyPropertyChanged(object arg1, string arg2)
    {
        NotifyPropertyChanged(arg2);
    }

    public void ReplaceSource(PlayerRewardModel source)
    {
        if (sourceModel != null)
            sourceModel.PropertyChanged -= NotifyPropertyChanged;

        sourceModel = source;
        // A null source is replaced by an empty model, marked by isDummySource, so the getters
        // never dereference null. Such a dummy reports zeros, nulls, false and Rank.None.
        if (sourceModel == null)
        {
            isDummySource = true;
            sourceModel = new PlayerRewardModel();
        }
        else
            isDummySource = false;

        if (sourceModel != null)
            sourceModel.PropertyChanged += NotifyPropertyChanged;

        NotifyAllPropertiesChanged();
    }

}

/*
 * A bindable model for one solo reward milestone: its progress threshold, exp and currency
 * rewards, selection flag and display state. Each setter raises a named change through
 * SetProperty. itemID is a plain internal field, so changing it raises no notification. FlyTrigger
 * is a per-item event that SoloGameViewModel fires for the selected milestone.
 */
using Dravetix.DataBinding;
using UnityEngine;

public class SoloRewardItemModel : BindableObject
{
    internal int itemID;
    private int expCount;
    private int currencyCount;
    private bool isSelected;
    private float progressValue;
    private SoloRewardType rewardType;
    private BooleanEvent flyTrigger = new BooleanEvent();

    /// <summary>
    /// LoadData starts every item as NotReach and the first as Next. SoloGameViewModel's Progress
    /// setter later sets Reached on items at or below progress, and Next on the first item above
    /// it.
    /// </summary>
    public enum SoloRewardType
    {
        Next,
        NotReach,
        Reached
    }

    public float ProgressValue
    {
        get { return progressValue; }
        set
        {
            SetProperty(ref progressValue, value, "ProgressValue");
        }
    }

    public SoloRewardType RewardType
    {
        get { return rewardType; }
        set
        {
            SetProperty(ref rewardType, value, "RewardType");
        }
    }

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            SetProperty(ref isSelected, value, "IsSelected");
        }
    }

    public int ExpCount
    {
        get
        {
            return expCount;
        }
        set
        {
            SetProperty(ref expCount, value, "ExpCount");
        }
    }

    public int CurrencyCount
    {
        get
        {
            return currencyCount;
        }
        set
        {
            SetProperty(ref currencyCount, value, "CurrencyCount");
        }
    }

    public BooleanEvent FlyTrigger
    {
        get { return flyTrigger; }
        set
        {
            SetProperty(ref flyTrigger, value, "FlyTrigger");
        }
    }

    
}

/*
 * Exposes one asset item to data binding by combining static AssetsData with a per-item UnlockItem
 * unlock record. Most properties read straight from the asset data. IsUnlock reads and writes the
 * unlock record. SetColor, BgImageName, AssetImageName and IsSelect are view state kept in fields
 * and raised through SetProperty.
 */
using UnityEngine;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
public class GameAsstesItemModel : BindableObject
{
    public const string BindName = "GameAsstesItemModel";

    AssetsData nestData;

    UnlockItem nestMessage;
    string bgImageName;
    string assetImageName;
    string setColor;
    bool isSelect;

    public GameAsstesItemModel(AssetsData data) {
        nestData = data;
        // A fresh record starts locked and is tagged with this asset's ItemID.
        nestMessage = new UnlockItem() { IsUnlock = false,ItemID = data.ItemID};
        switch (nestData.UnlockType)
        {
            // An ad-unlocked asset needs as many unlocks as the ad data's times value, looked up
            // by UnlockItemID; every other unlock type needs one.
            case UnlockType.Ad:
                AdUnlockData adData = GameDataSet.Instance.GetAdUnlockData(nestData.UnlockItemID);
                nestMessage.UnlockRemainTimes = adData.times;
                break;
            default:
                nestMessage.UnlockRemainTimes = 1;
                break;
        }
        
    }

    /// <summary>
    /// Uses the given unlock record as it is, without setting UnlockRemainTimes.
    /// </summary>
    public GameAsstesItemModel(AssetsData data,UnlockItem message)
    {
        nestData = data;
        nestMessage = message;
    }

    // Get or set if its unlocked
    public bool IsUnlock
    {
        get
        {
            return nestMessage.IsUnlock;
        }
        set
        {
            // The value lives in the record rather than in a field here, so SetProperty can't be
            // used and the change is raised by name.
            nestMessage.IsUnlock = value;
            NotifyPropertyChanged("IsUnlock");
        }
    }

    public string SetColor
    {
        get
        {
            return setColor;
        }

        set
        {
            SetProperty(ref setColor, value);
        }
    }


    public string AssetName
    {
        get
        {
            return nestData.ItemName;
        }
    }

    public string AssetItemID
    {
        get
        {
            return nestData.ItemID;
        }
    }

    public string AssetInfo
    {
        get
        {
            return nestData.AssetInfo;
        }
    }

    public string AssetsIconName
    {
        get
        {
            return nestData.IconName;
        }
    }

    public string BgImageName
    {
        get
        {
            return bgImageName;
        }
        set
        {
            SetProperty(ref bgImageName, value);
        }
    }

    public string AssetImageName
    {
        get
        {
            return assetImageName;
        }
        set
        {
            SetProperty(ref assetImageName, value);
        }
    }

    /// <summary>
    /// BigImageName returns the data's AssetsIconName, while AssetsIconName returns the data's
    /// IconName.
    /// </summary>
    public string BigImageName
    {
        get
        {
            return nestData.AssetsIconName;
        }
    }

    public string ShadowImageName
    {
        get
        {
            return nestData.AssetsIconShadow;
        }
    }

    public string UnlockItemID {
        get { return nestData.UnlockItemID; }
    }

    public bool IsSelect
    {
        get
        {
            return isSelect;
        }
        set
        {
            SetProperty(ref isSelect, value);
        }
    }

    public bool IsCanUnlock
    {
        get { return nestData.isCanUnlock; }
    }

    public ItemType ItemState
    {
        get { return nestData.ItemType; }
    }

    // Command
    public ICommand SelectCommand { get; set; }
}

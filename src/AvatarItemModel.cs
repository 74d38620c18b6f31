/*
 * Wraps an AvatarData record for a data-bound avatar list. It pairs the record's fixed fields with
 * an UnlockItem, which decides IsUnlock, and an optional TermlyItem, which decides IsTimeLimit and
 * CountDown. UpdateMessage swaps in unlock data and re-announces every property.
 * UpdateTermlyMessage subscribes to the new TermlyItem so that its State changes reach the view.
 * When the countdown expires or the time-limited state changes, the model calls
 * AvatarViewModel.Instance to refresh states, remove the item or re-equip it.
 */
using System;
using UnityEngine;
using Dravetix.DataBinding;
using Dravetix.ColorRoad;

/// <summary>
/// 头像衣服数据类
/// </summary>
public class AvatarItemModel : Dravetix.DataBinding.BindableObject, ICollectionViewItem
{
    private Dravetix.ColorRoad.AvatarData nestData;
    private Dravetix.ColorRoad.UnlockItem messageData;
    private Dravetix.ColorRoad.TermlyItem termlyMessage;
    /// <summary>
    /// Changed only through IsEquiped, so every change is announced to bindings.
    /// </summary>
    private bool isEquiped;
    /// <summary>
    /// Latches on the first expired read of CountDown so the refresh request goes out once; the
    /// State handler clears it when the item becomes time-limited again.
    /// </summary>
    private bool countDownFlag;

    public AvatarItemModel(Dravetix.ColorRoad.AvatarData data)
    {
        nestData = data;
        // Without saved unlock data the item starts locked and not new; only UnlockType.Default
        // items count as unlocked from the start.
        messageData = new UnlockItem()
        {
            IsNew = false,
            IsUnlock = false,
            ItemID = data.ItemID
        };
        if (nestData.UnlockType == UnlockType.Default)
        {
            messageData.IsUnlock = true;
        }
    }

    /// <summary>
    /// messageData may be null here, in which case IsUnlock reports false.
    /// </summary>
    public AvatarItemModel(Dravetix.ColorRoad.AvatarData data, Dravetix.ColorRoad.UnlockItem messageData)
    {
        nestData = data;
        this.messageData = messageData;
    }

    #region Public Field
    public ICommand SelectCommand { get; set; }
    #endregion

    #region Public Property
    public string AvatarName { get { return nestData.ItemName; } }
    public string ModelName { get { return nestData.ModelName; } }
    public string AvatarItemID { get { return nestData.ItemID; } }
    public string AvatarInfo { get { return nestData.Description; } }
    public string UnlockItemID { get { return nestData.UnlockItemID; } }
    public ItemType AvatarItemType { get { return nestData.ItemType; } }
    public UnlockType UnlockType { get { return nestData.UnlockType; } }

    public bool IsEquiped
    {
        get { return isEquiped; }
        set
        {
            SetProperty(ref isEquiped, value, "IsEquiped");
        }
    }
    public bool IsUnlock
    {
        get
        {
            if (messageData == null)
            {
                return false;
            }
            return messageData.IsUnlock;
        }
    }
    /// <summary>
    /// True only for a locked item whose TermlyItem exists and has not reached OverTime; an
    /// unlocked item is never shown as time-limited.
    /// </summary>
    public bool IsTimeLimit
    {
        get
        {
            if(messageData!=null && messageData.IsUnlock)
            {
                return false;
            }
            if (termlyMessage == null)
            {
                return false;
            }
            return termlyMessage.State != TermlyState.OverTime;
        }
    }
    /// <summary>
    /// 倒计时(hh:mm:ss)
    /// isTimeLimit关联属性
    /// </summary>
    public string CountDown
    {
        get
        {
            if (!IsTimeLimit)
            {
                return null;
            }
            // The remaining time is worked out at each read, so the shown value moves only when a
            // binding re-reads it, as UpdateCountDown triggers.
            DateTime now = Dravetix.TimeUtility.Now();
            TimeSpan restTime = termlyMessage.UnlockTime - now;

            if (!countDownFlag)
            {
                // The first read at or past UnlockTime asks the view model to refresh termly
                // states; the flag stops later reads from repeating that request.
                if (restTime <= TimeSpan.Zero)
                {
                    countDownFlag = true;
                    //RefreshDataState
                    AvatarViewModel.Instance.RefreshTermlyDataState();
                }
            }

            if (restTime <= TimeSpan.Zero)
            {
                return "00:00:00";
            }

            // TotalHours folds whole days into the hour field: 1 day 2 h 3 min 4 s gives
            // "26:03:04".
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)restTime.TotalHours, restTime.Minutes, restTime.Seconds);
        }
    }
    #endregion

    #region ICollectionViewItem
    public int Index { get; set; }
    #endregion

    #region Public Method
    public void UpdateMessage(Dravetix.ColorRoad.UnlockItem messageData)
    {
        this.messageData = messageData;
        // A new unlock state changes IsUnlock, IsTimeLimit and CountDown together, so every
        // property is re-announced.
        NotifyAllPropertiesChanged();
    }

    public void UpdateTermlyMessage(Dravetix.ColorRoad.TermlyItem termlyData)
    {
        // Unsubscribing from the previous TermlyItem keeps its later State changes from reaching
        // this model.
        if (termlyMessage != null)
            termlyMessage.PropertyChanged -= termlyMessage_PropertyChanged;
        termlyMessage = termlyData;
        // termlyData is subscribed to directly, so it must not be null.
        termlyMessage.PropertyChanged += termlyMessage_PropertyChanged;
    }

    public void UpdateCountDown(TimeSpan time)
    {
        // Bindings re-read CountDown on this notice and get a freshly computed remaining time.
        NotifyPropertyChanged("CountDown");
    }
    #endregion

    #region Private Method
    //TermlyItem的PropertuChangedEvent
    void termlyMessage_PropertyChanged(object arg1, string propertyName)
    {
        // Only State changes matter; IsTimeLimit is re-announced first, before the view model
        // reacts.
        if (propertyName == "State")
        {
            NotifyPropertyChanged("IsTimeLimit");
            //数据状态为：超时
            if (!IsTimeLimit)
            {
                AvatarViewModel.Instance.RemoveTimeOverAvatar(this);
            }
            else
            {
                countDownFlag = false;
                AvatarViewModel.Instance.RefreshEquipToTermly(this);
            }
        }
    }
    #endregion
}

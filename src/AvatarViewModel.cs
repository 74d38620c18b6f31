/*
 * Backs the avatar selection screen as a bindable data source. LoadData builds one AvatarItemModel
 * per avatar entry in the game data and stores it both in an observable list and in a dictionary
 * keyed by avatar id. It also records which avatars are time-limited so Update can count them
 * down. SelectedIndex picks the item shown in the detail fields. OnSelectItem is the only code
 * here that moves the IsEquiped flag, and it asks the server to switch avatars when needed. Bag
 * and client events feed unlocks and time-limited grants back in, and two UI-supplied collection
 * views get sort and filter callbacks here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using UnityEngine;

public class AvatarViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// Fired after equip or time-limit changes and by RefreshUnlockAvatar, so bound views can react
    /// by re-laying out.
    /// </summary>
    private AnimatorTrigger _refreshLayOutTrigger = new AnimatorTrigger();

    /// <summary>
    /// Set through OnSelectItem. CountDown and IsTimeLimit are derived from this item, but this
    /// setter does not notify them; OnSelectItem does.
    /// </summary>
    public AvatarItemModel CurrentEquiped
    {
        get { return _currentEquiped; }
        set { SetProperty(ref _currentEquiped, value, "CurrentEquiped"); }
    }

    public string CountDown
    {
        get { return _currentEquiped == null ? null : _currentEquiped.CountDown; }
    }

    public bool IsTimeLimit
    {
        get { return _currentEquiped == null ? false : _currentEquiped.IsTimeLimit; }
    }

    public AnimatorTrigger RefreshLayOutTrigger
    {
        get { return _refreshLayOutTrigger; }
        set { SetProperty(ref _refreshLayOutTrigger, value, "RefreshLayOutTrigger"); }
    }

    public string AvatarName
    {
        get { return _currentAvatarItem == null ? null : _currentAvatarItem.AvatarName; }
    }

    public string AvatarInfo
    {
        get { return _currentAvatarItem == null ? null : _currentAvatarItem.AvatarInfo; }
    }

    /// <summary>
    /// Cost text is the unlock cost followed by a fixed suffix, so a cost of 60 gives "60 解锁". It
    /// is null when no item is shown.
    /// </summary>
    public string DiamondNum
    {
        get
        {
            if (_currentAvatarItem == null) return null;

            return GetDiamondByUnlockItemID(_currentAvatarItem.UnlockItemID) + " 解锁";
        }
    }

    /// <summary>
    /// The value is used as a position in _avatarList, not as AvatarItemModel.Index, and an
    /// out-of-range value throws. The detail fields are re-notified only when SetProperty reports a
    /// change.
    /// </summary>
    public int SelectedIndex
    {
        get { return _selectedIndex; }
        set
        {
            if (SetProperty(ref _selectedIndex, value, "SelectedIndex"))
            {
                _currentAvatarItem = _avatarList[value];

                NotifyPropertyChanged("AvatarName");
                NotifyPropertyChanged("AvatarInfo");
                NotifyPropertyChanged("DiamondNum");
                NotifyPropertyChanged("IsBuyThisAvatar");

                NotifyPropertyChanged("UnlockType");
            }
        }
    }

    public int SelectingIndex
    {
        get { return _selectingIndex; }
        set { SetProperty(ref _selectingIndex, value, "SelectingIndex"); }
    }

    /// <summary>
    /// Equips the first item whose Index matches and that is not already equipped, and runs even
    /// when the stored value did not change. If the matching item is already equipped, it is
    /// skipped and the search goes on.
    /// </summary>
    public int EquipedIndex
    {
        get { return _equipedIndex; }
        set
        {
            SetProperty(ref _equipedIndex, value, "EquipedIndex");

            foreach (var item in _avatarList)
            {
                if (item.Index != value) continue;
                if (item == _currentEquiped) continue;

                OnSelectItem(item);
                break;
            }
        }
    }

    public int EquipingIndex
    {
        get { return _equipingIndex; }
        set { SetProperty(ref _equipingIndex, value, "EquipingIndex"); }
    }

    public bool IsBuyThisAvatar
    {
        get { return _currentAvatarItem != null ? _currentAvatarItem.IsUnlock : false; }
    }

    public UnlockType UnlockType
    {
        get { return _currentAvatarItem != null ? _currentAvatarItem.UnlockType : UnlockType.Currency; }
    }

    public ObservableList<AvatarItemModel> AvatarList
    {
        get { return _avatarList; }
        set { SetProperty(ref _avatarList, value, "AvatarList"); }
    }

    /// <summary>
    /// Write-only: assigning a view installs this model's sort and filter on it.
    /// </summary>
    public ICollectionView AvatarCollectionView
    {
        set { SetAvatarCollectionView(value); }
    }

    public ICollectionView MainMenuCollection
    {
        set { SetMainMenuCollectionView(value); }
    }

    public ICommand MainMenuAvatarRightCommand { get; set; }
    public ICommand BuyAvatarCommand { get; set; }
    public ICommand ExitAvatarPanel { get; set; }

    #region 构造函数和计时器
    public const string BindName = "AvatarViewModel";

    int _selectedIndex = 0;
    int _selectingIndex = 0;
    int _equipedIndex = 0;
    int _equipingIndex = 0;

    /// <summary>
    /// One-second step subtracted from each time-limited avatar on every timer tick.
    /// </summary>
    TimeSpan _secondsTimeSpan;
    Timer _countDownTimer;

    AvatarItemModel _currentAvatarItem;
    ObservableList<AvatarItemModel> _avatarList;
    Dictionary<string, AvatarItemModel> _avatarContainer;

    AvatarItemModel _currentEquiped;

    ICollectionView _avatarCollectionView;
    ICollectionView _mainMenuCollection;
    /// <summary>
    /// Time-limited avatars that are not yet over time. Update ticks only while this list is
    /// non-empty.
    /// </summary>
    List<AvatarItemModel> _termlyAvatarList;

    static AvatarViewModel _instance;
    /// <summary>
    /// Falls back to a scene search when the static is empty, for example after OnDisable has
    /// cleared it. It can return null if no instance exists.
    /// </summary>
    public static AvatarViewModel Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(AvatarViewModel)) as AvatarViewModel;
            }
            return AvatarViewModel._instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// The list and timer must exist before LoadData, which fills _termlyAvatarList. The event
    /// handlers index _avatarContainer, so they are subscribed only after LoadData has built it.
    /// </summary>
    void Start()
    {
        _termlyAvatarList = new List<AvatarItemModel>();

        _countDownTimer = new Timer(1f, true);
        _secondsTimeSpan = new TimeSpan(0, 0, 1);

        LoadData();

        // Its execute action does nothing. It can execute while SelectingIndex is before the last
        // position of the avatar view, which requires that view to have been assigned.
        MainMenuAvatarRightCommand = new RelayCommand(delegate { }, delegate { return SelectingIndex < _avatarCollectionView.Count - 1; });
        ExitAvatarPanel = new RelayCommand(delegate
            {
                ScreenManagerEx.Instance.PopState();
            }, null);

        BuyAvatarCommand = new RelayCommand(BuyAvatar, null);

        ClientService.Instance.ReplyUnlockItemsEvent += Instance_ReplyUnlockItemsEvent;

        BindingManager.Instance.AddSource(this, BindName);
        BagManager.Instance.UnlockItemDictionary.CollectionChanged += UnlockItemDictionary_CollectionChanged;
        BagManager.Instance.TermlyItems.CollectionChanged += TermlyItems_CollectionChanged;
    }

    /// <summary>
    /// Only Add actions are handled. Each new entry is cast to KeyValuePair&lt;string,
    /// TermlyItem&gt; and matched to an avatar by its RefID, not by its key.
    /// </summary>
    void TermlyItems_CollectionChanged(object arg1, NotifyCollectionChangedEventArgs arg)
    {
        if (arg.Action != NotifyCollectionChangedAction.Add)
            return;

        foreach (KeyValuePair<string, TermlyItem> item in arg.NewItems)
        {
            // An entry that is not an avatar is skipped; entries after it in the same event are
            // still applied.
            if (!_avatarContainer.ContainsKey(item.Value.RefID))
                continue;

            _avatarContainer[item.Value.RefID].UpdateTermlyMessage(item.Value);

            RefreshEquipToTermly(_avatarContainer[item.Value.RefID]);
        }
    }

    /// <summary>
    /// For each newly unlocked avatar, its model is updated and an analytics event is sent. After
    /// the loop, the rest of the refresh runs even if no entry was an avatar.
    /// </summary>
    void UnlockItemDictionary_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (KeyValuePair<string, UnlockItem> item in args.NewItems)
            {
                if (!_avatarContainer.ContainsKey(item.Key))
                    continue;

                _avatarContainer[item.Key].UpdateMessage(item.Value);

                UnlockAvatar unlockAvatar = new UnlockAvatar();
                unlockAvatar.AvatarID = item.Key;
                AnalyticsManager.Instance.SendEvent(unlockAvatar);
            }

            // Written to the field directly; the NotifyAllPropertiesChanged call below covers the
            // binding update.
            _selectingIndex = _selectedIndex;

            NotifyAllPropertiesChanged();

            if (_mainMenuCollection != null)
            {
                _mainMenuCollection.Refresh();

                // There is no break here, so the last equipped item in list order sets
                // EquipingIndex.
                foreach (var item in _avatarList)
                {
                    if (item.IsEquiped)
                        EquipingIndex = item.Index;
                }
            }
        }
    }

    /// <summary>
    /// Each time the timer reports its end, it is reset and every listed avatar loses one second.
    /// CountDown is notified once per item, not once per tick.
    /// </summary>
    void Update()
    {
        if (_termlyAvatarList == null) return;

        if (_termlyAvatarList.Count <= 0)
            return;

        _countDownTimer.Update();
        if (_countDownTimer.IsEnd)
        {
            _countDownTimer.Reset();
            foreach (AvatarItemModel item in _termlyAvatarList)
            {
                item.UpdateCountDown(_secondsTimeSpan);
                NotifyPropertyChanged("CountDown");
            }
        }
    }

    /// <summary>
    /// Only the static reference is cleared here; event subscriptions and the binding source stay
    /// until OnDestroy.
    /// </summary>
    void OnDisable()
    {
        _instance = null;
    }

    void OnDestroy()
    {
        ClientService.Instance.ReplyUnlockItemsEvent -= Instance_ReplyUnlockItemsEvent;
        BagManager.Instance.UnlockItemDictionary.CollectionChanged -= UnlockItemDictionary_CollectionChanged;
        BagManager.Instance.TermlyItems.CollectionChanged -= TermlyItems_CollectionChanged;

        BindingManager.Instance.RemoveSource(this);
    }
    #endregion

    /// <summary>
    /// On success, the detail fields are refreshed, the unlock effect and sound play, and the
    /// currently shown avatar is equipped. The reply is taken to concern _currentAvatarItem.
    /// </summary>
    void Instance_ReplyUnlockItemsEvent(InventoryResult result)
    {
        if (result == InventoryResult.Success)
        {
            NotifyPropertyChanged("AvatarName");
            NotifyPropertyChanged("AvatarInfo");
            NotifyPropertyChanged("DiamondNum");
            NotifyPropertyChanged("IsBuyThisAvatar");

            ParticleController.Instance.PlayUnlockfx();
            GameAudioManager.Instance.PlaySingleAudio("UnlockStory");

            RefreshEquipByItemID(_currentAvatarItem.AvatarItemID);
        }
    }

    #region 购买Avatar
    /// <summary>
    /// Cost is compared with PlayerCharacter.Gold. With a cost of 60 and 50 gold, the hint box
    /// opens and nothing is sent. With 80 gold, the request goes to the server unless the item is
    /// already among the unlocked items.
    /// </summary>
    void BuyAvatar()
    {
        string itemId = _currentAvatarItem.AvatarItemID;
        ItemType itemType = _currentAvatarItem.AvatarItemType;

        int diamonNum = GetDiamondByUnlockItemID(_currentAvatarItem.UnlockItemID);
        if (PlayerCharacter.Instance.Gold < diamonNum)
        {
            MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
            args.messageText = "钻石不足";
            args.resultCallback = OnMessageBoxResult;

            MessageBoxManager.Instance.Open("HintMessageBox", args);
            return;
        }

        if (BagManager.Instance.InventoryMsg.UnlockItems.ContainsKey(itemId))
            return;

        ClientService.Instance.ServerService.UnlockItems(itemId, itemType, diamonNum);
    }

    /// <summary>
    /// Any result simply closes the current box.
    /// </summary>
    void OnMessageBoxResult(MessageBoxResult result)
    {
        MessageBoxManager.Instance.CloseCurrentMessagebox(true);
    }
    #endregion

    #region 函数
    /// <summary>
    /// List order follows the enumeration order of avatarDataDictionary. Because keys come from a
    /// dictionary, _avatarContainer.Add never sees a duplicate.
    /// </summary>
    void LoadData()
    {
        _avatarList = new ObservableList<AvatarItemModel>();
        _avatarContainer = new Dictionary<string, AvatarItemModel>();
        foreach (var item in GameDataSet.Instance.avatarDataDictionary)
        {
            AvatarItemModel avatarItemModel = null;
            UnlockItem itemMsg;
            BagManager.Instance.UnlockItemDictionary.TryGetValue(item.Key, out itemMsg);

            avatarItemModel = new AvatarItemModel(item.Value, itemMsg);
            _avatarList.Add(avatarItemModel);

            _avatarContainer.Add(item.Key, avatarItemModel);
        }

        // Keeps only termly rewards of avatar type that the player holds and that map to a known
        // avatar; those not over time are added to the countdown list.
        foreach (var item in GameDataSet.Instance.termlyRewardDictionary)
        {
            if (item.Value.ItemRef.ItemType != ItemType.Avatar)
                continue;

            TermlyItem termlyMsg;
            if (!BagManager.Instance.TermlyItems.TryGetValue(item.Key, out termlyMsg))
                continue;

            AvatarItemModel termlyAvatarItem;
            if (!_avatarContainer.TryGetValue(item.Value.ItemRef.ItemID, out termlyAvatarItem))
                continue;

            termlyAvatarItem.UpdateTermlyMessage(termlyMsg);
            if (termlyMsg.State != TermlyState.OverTime)
            {
                _termlyAvatarList.Add(termlyAvatarItem);
            }
        }
        // Requires at least one avatar entry, since an empty list throws here.
        _currentAvatarItem = _avatarList[0];

        AvatarItemModel currentItem;
        // The player's current avatar is equipped only if it is owned or time-limited. Otherwise
        // the loop below equips the first unlocked avatar in container order, and if none is
        // unlocked nothing is equipped.
        if (_avatarContainer.TryGetValue(PlayerCharacter.Instance.CurrentAvatar, out currentItem))
        {
            if (currentItem.IsUnlock || currentItem.IsTimeLimit)
                OnSelectItem(currentItem);
        }

        if (CurrentEquiped == null)
        {
            foreach (var item in _avatarContainer)
            {
                if(item.Value.IsUnlock)
                {
                    OnSelectItem(item.Value);
                    break;
                }
            }
        }

        NotifyPropertyChanged("CountDown");
        NotifyPropertyChanged("IsTimeLimit");
    }

    /// <summary>
    /// The old item is unflagged before the new one is stored and flagged, so only the latest
    /// selection holds IsEquiped. The server is contacted only when the id differs from
    /// PlayerCharacter.CurrentAvatar.
    /// </summary>
    void OnSelectItem(AvatarItemModel itemModel)
    {
        if (_currentEquiped != null)
        {
            _currentEquiped.IsEquiped = false;
        }

        CurrentEquiped = itemModel;

        NotifyPropertyChanged("CountDown");
        NotifyPropertyChanged("IsTimeLimit");

        _currentEquiped.IsEquiped = true;
        if (PlayerCharacter.Instance.CurrentAvatar != itemModel.AvatarItemID)
        {
            ClientService.Instance.ServerService.SelectPlayerAvatar(itemModel.AvatarItemID);
        }
    }

    /// <summary>
    /// The id must be a key of currencyUnlockDataDictionary; the returned value is that entry's
    /// count.
    /// </summary>
    int GetDiamondByUnlockItemID(string item)
    {
        CurrencyUnlockData data = null;
        GameDataSet.Instance.currencyUnlockDataDictionary.TryGetValue(item, out data);

        return data.count;
    }
    #endregion

    public void RefreshTermlyDataState()
    {
        ClientService.Instance.ServerService.RefreshTermlyState();
    }

    /// <summary>
    /// Empty or unknown ids are ignored. Otherwise the main menu is re-sorted, the avatar is
    /// equipped, and the menu's equipped position is updated, in that order.
    /// </summary>
    public void RefreshEquipByItemID(string avatarID)
    {
        if (string.IsNullOrEmpty(avatarID)) return;

        AvatarItemModel equipItem;
        if (!_avatarContainer.TryGetValue(avatarID, out equipItem))
            return;

        if (_mainMenuCollection != null)
        {
            _mainMenuCollection.Refresh();
        }

        OnSelectItem(equipItem);

        EquipingIndex = equipItem.Index;
    }

    /// <summary>
    /// A time-limited model is added to the countdown list once and equipped on first sight. Later
    /// calls only refresh the view, point EquipingIndex at the first equipped item, and fire the
    /// layout trigger.
    /// </summary>
    public void RefreshEquipToTermly(AvatarItemModel model)
    {
        if (model.IsTimeLimit && !_termlyAvatarList.Contains(model))
        {
            _termlyAvatarList.Add(model);

            OnSelectItem(model);
        }

        if (_mainMenuCollection != null)
        {
            _mainMenuCollection.Refresh();
        }

        foreach (var item in _avatarList)
        {
            if (item.IsEquiped)
            {
                EquipingIndex = item.Index;
                break;
            }
        }

        RefreshLayOutTrigger.SetTrigger();
        NotifyPropertyChanged("IsTimeLimit");
    }

    /// <summary>
    /// After removing the expired model, the first unlocked avatar in list order is equipped. If
    /// none is unlocked, both the equipped item and EquipingIndex stay as they were.
    /// </summary>
    public void RemoveTimeOverAvatar(AvatarItemModel model)
    {
        if (_termlyAvatarList.Contains(model))
        {
            _termlyAvatarList.Remove(model);
        }

        if (_mainMenuCollection != null)
        {
            _mainMenuCollection.Refresh();
        }

        foreach (var item in _avatarList)
        {
            if (item.IsUnlock)
            {
                OnSelectItem(item);

                EquipingIndex = item.Index;
                break;
            }
        }

        RefreshLayOutTrigger.SetTrigger();
        NotifyPropertyChanged("IsTimeLimit");
    }

    public void RefreshUnlockAvatar()
    {
        RefreshLayOutTrigger.SetTrigger();
    }

    #region 设置View
    /// <summary>
    /// Sort and filter are detached from the previous view before the new one gets them. The detail
    /// item then resets to the avatar whose Index is 0, or null if there is none, and all bindings
    /// are notified.
    /// </summary>
    void SetAvatarCollectionView(ICollectionView value)
    {
        if (_avatarCollectionView != null)
        {
            _avatarCollectionView.Sort = null;
            _avatarCollectionView.Filter = null;
        }

        _avatarCollectionView = value;

        if (_avatarCollectionView != null)
        {
            _avatarCollectionView.Sort = SortItem;
            _avatarCollectionView.Filter = AvartarMenuFilter;
        }

        RefreshCollectionView();

        _currentAvatarItem = _avatarList.FirstOrDefault(x => x.Index == 0);

        NotifyAllPropertiesChanged();
    }

    void RefreshCollectionView()
    {
        if (_avatarCollectionView == null)
            return;

        _avatarCollectionView.Refresh();
    }

    /// <summary>
    /// Main menu filter: only owned or time-limited avatars are listed.
    /// </summary>
    bool FilterItem(object obj)
    {
        AvatarItemModel model = obj as AvatarItemModel;
        return model.IsUnlock || model.IsTimeLimit;
    }

    bool AvartarMenuFilter(object obj)
    {
        AvatarItemModel model = obj as AvatarItemModel;
        // The avatar view shows owned items and every item whose unlock type is not None.
        return model.IsUnlock || model.UnlockType != UnlockType.None;
    }

    /// <summary>
    /// Orders the avatar view by a culture-sensitive string comparison of avatar ids.
    /// </summary>
    int SortItem(object arg1, object arg2)
    {
        AvatarItemModel left = arg1 as AvatarItemModel;
        AvatarItemModel right = arg2 as AvatarItemModel;

        return left.AvatarItemID.CompareTo(right.AvatarItemID);
    }

    /// <summary>
    /// Unlocked items come first and time-limited items next. For example, an unlocked avatar on
    /// the left against a locked time-limited one returns -1. Equal cases return 0.
    /// </summary>
    int MainMenuSort(object left, object right)
    {
        AvatarItemModel leftItem = left as AvatarItemModel;
        AvatarItemModel rightItem = right as AvatarItemModel;

        if (leftItem.IsUnlock && !rightItem.IsUnlock)
            return -1;
        if (!leftItem.IsUnlock && rightItem.IsUnlock)
            return 1;

        if (leftItem.IsTimeLimit && !rightItem.IsTimeLimit)
            return -1;
        if (!leftItem.IsTimeLimit && rightItem.IsTimeLimit)
            return 1;

        return 0;
    }

    /// <summary>
    /// As in the unlock handler, the loop has no break, so the last equipped item in list order
    /// sets EquipingIndex.
    /// </summary>
    void SetMainMenuCollectionView(ICollectionView value)
    {
        if (_mainMenuCollection != null)
        {
            _mainMenuCollection.Filter = null;
            _mainMenuCollection.Sort = null;
        }

        _mainMenuCollection = value;

        if (_mainMenuCollection == null)
            return;

        _mainMenuCollection.Sort = MainMenuSort;
        _mainMenuCollection.Filter = FilterItem;
        _mainMenuCollection.Refresh();

        foreach (var item in _avatarList)
        {
            if (item.IsEquiped)
                EquipingIndex = item.Index;
        }
    }
    #endregion

    // for debug
    [ContextMenu("EnterAvatar")]
    public void EnterAvatarPanel()
    {
        // The ContextMenu attribute lets this be run from the component's inspector menu; it
        // pushes the "SkinMenu" screen state.
        ScreenManagerEx.Instance.PushState("SkinMenu");
    }

    /// <summary>
    /// Payload of the analytics event sent for each unlocked avatar.
    /// </summary>
    private class UnlockAvatar
    {
        public string AvatarID;
    }
}

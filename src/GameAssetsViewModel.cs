/*
 * Backs an asset gallery screen where the player browses assets by category, inspects one and
 * spends diamonds to unlock it. Start builds one item model per entry of the asset dictionary in
 * GameDataSet and gives each a SelectCommand that routes to OnSelectItem. It then wires the toggle
 * and unlock commands and registers the object as a binding source. The detail properties all read
 * from currentItemModel, so every change of selection must be followed by
 * NotifyRelatedPropertyChanged. Category toggles change CurrentState, which FilterItem reads on
 * each refresh of the collection view, and the server's unlock reply re-notifies the price and
 * lock state.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravetix.DataBinding;
using Dravetix.ColorRoad;
public class GameAssetsViewModel : BindableMonoBehaviour
{
    public const string BindName = "GameAssetsViewModel";

    /// <summary>
    /// Read by FilterItem to choose which category stays visible.
    /// </summary>
    private GameAssetState currentState;
    /// <summary>
    /// The item whose details the bound properties show; it starts as the first loaded item and is
    /// replaced by OnSelectItem and ReturnInitialState.
    /// </summary>
    private GameAsstesItemModel currentItemModel;

    private ICollectionView collectionView;
    private ObservableList<GameAsstesItemModel> gameAssetsList;

    private static GameAssetsViewModel instance;

    public GameAssetState CurrentState
    {
        get { return currentState; }
        set
        {
            // SetProperty reports whether the value changed, so choosing the category that is
            // already current does not refresh the view.
            bool isRefresh = SetProperty(ref currentState, value);
            if (isRefresh && collectionView != null)
            {
                collectionView.Refresh();
            }
        }

    }
    /// <summary>
    /// Each detail property returns null, or false for IsAssetUnlock, while no item is current, for
    /// example before Start or when the asset dictionary is empty.
    /// </summary>
    public string AssetName
    {
        get { return currentItemModel == null ? null : currentItemModel.AssetName; }
    }

    public string BigAssetImageName
    {
        get { return currentItemModel == null ? null : currentItemModel.BigImageName; }
    }

    public string AssetInfo
    {
        get { return currentItemModel == null ? null : currentItemModel.AssetInfo; }
    }

    public string ShadowAssetName
    {
        get { return currentItemModel == null ? null : currentItemModel.ShadowImageName; }
    }

    public string UnlockDiamond
    {
        // Looks up the diamond price by UnlockItemID and appends a fixed suffix, so a price of 80
        // yields "80 解锁".
        get { return currentItemModel == null ? null : GetDiamondByUnlockItemID(currentItemModel.UnlockItemID) + " 解锁"; }
    }

    public bool IsAssetUnlock
    {
        get { return (currentItemModel == null) ? false : currentItemModel.IsUnlock; }
    }

    public ObservableList<GameAsstesItemModel> GameAssetsList
    {
        get { return gameAssetsList; }
        set
        {
            SetProperty(ref gameAssetsList, value);
        }
    }

    /// <summary>
    /// Set-only: assigning a view detaches the filter from the previous view and installs
    /// FilterItem on the new one.
    /// </summary>
    public ICollectionView CollectionView
    {
        set
        {
            SetGameAssetsCollectionView(value);
        }
    }

    public ICommand UnlockAssets
    {
        get;
        set;
    }

    public ICommand BackMainMenu
    {
        get;
        set;
    }

    public ICommand OnClickBuildingToggle
    {
        get;
        set;
    }

    public ICommand OnClickPlantToggle
    {
        get;
        set;
    }

    public ICommand OnClickCarToggle
    {
        get;
        set;
    }

    public ICommand OnClickPeopleToggle
    {
        get;
        set;
    }

    /// <summary>
    /// Returns the object cached in Awake, or searches the scene after OnDisable has cleared the
    /// cache; the result stays null if the scene holds none.
    /// </summary>
    public static GameAssetsViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameAssetsViewModel)) as GameAssetsViewModel;
                if (!instance)
                {
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

    void Start()
    {
        // The list is loaded first, so it and currentItemModel are assigned before the object is
        // registered as a binding source at the end of Start.
        LoadGameAssetsData();


        // CanUnlockAsstes always returns true, so the checks for availability, price and ownership
        // all live in UnlockAsstesItem.
        UnlockAssets = new RelayCommand(UnlockAsstesItem, CanUnlockAsstes);

        // Resets the category, deselects the current item and makes the first item current again
        // before popping the screen state; currentItemModel must not be null here.
        BackMainMenu = new RelayCommand(() =>
        {
            CurrentState = GameAssetState.Building;
            currentItemModel.IsSelect = false;
            ReturnInitialState();
            ScreenManagerEx.Instance.PopState();
        });

        OnClickBuildingToggle = new RelayCommand(() =>
        {
            CurrentState = GameAssetState.Building;
        });

        OnClickCarToggle = new RelayCommand(() =>
        {
            CurrentState = GameAssetState.Car;
        });

        OnClickPlantToggle = new RelayCommand(() =>
        {
            CurrentState = GameAssetState.Plant;
        });

        OnClickPeopleToggle = new RelayCommand(() =>
        {
            CurrentState = GameAssetState.People;
        });

        // Removed again in OnDestroy; the handler refreshes the price and lock display once the
        // server answers an unlock request.
        ClientService.Instance.ReplyUnlockItemsEvent += Instance_ReplyUnlockItemsEvent;

        BindingManager.Instance.AddSource(this, BindName);
    }

    private void ReturnInitialState()
    {
        // Expects the list to hold at least one item.
        currentItemModel = gameAssetsList[0];
        NotifyRelatedPropertyChanged();
    }

    void OnDestroy()
    {
        ClientService.Instance.ReplyUnlockItemsEvent -= Instance_ReplyUnlockItemsEvent;
        BindingManager.Instance.RemoveSource(this);
    }

    /// <summary>
    /// Success re-notifies the two properties that depend on the unlock and opens the level-success
    /// ad scene; AlreadyBought only logs; any other result shows a toast.
    /// </summary>
    void Instance_ReplyUnlockItemsEvent(InventoryResult result)
    {
        if (result == InventoryResult.Success)
        {
            NotifyPropertyChanged("UnlockDiamond");
            NotifyPropertyChanged("IsAssetUnlock");
            //播放广告
            Dravetix.Platform.Android.WBServiceProvider wbProvider = Dravetix.Platform.Android.WBServiceProvider.Instance;
            AdvertisementItem temp = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.LevelSuccess);
            wbProvider.OpenAds(temp.AdSceneID);
        }
        else if (result == InventoryResult.AlreadyBought)
        {
            Debug.Log("have bought.");
        }
        else
        {
            ToastViewModel.Instance.ShowText("钻石不足！", false);
        }
    }

    private void LoadGameAssetsData()
    {
        // Written through the field, not the property, so loading raises no change notification
        // and no refresh.
        currentState = GameAssetState.Building;
        gameAssetsList = new ObservableList<GameAsstesItemModel>();

        foreach (var item in GameDataSet.Instance.assetsDataDictionary)
        {
            GameAsstesItemModel itemModel = new GameAsstesItemModel(item.Value);
            // An entry counts as unlocked when its dictionary key is present in the bag's unlocked
            // items.
            if (BagManager.Instance.UnlockItemDictionary.ContainsKey(item.Key))
            {
                itemModel.IsUnlock = true;
                itemModel.SetColor = "Unlock";
            }
            else
            {
                itemModel.IsUnlock = false;
            }
            itemModel.BgImageName = "Btn_tujian_weixuanzhong";
            itemModel.AssetImageName = item.Value.IconName;

            // itemModel is declared inside the loop body, so each lambda captures its own item.
            itemModel.SelectCommand = new RelayCommand(() =>
            {
                OnSelectItem(itemModel);
            });
            gameAssetsList.Add(itemModel);

            // Re-assigned on every pass, so after the loop the first item is current; with an
            // empty dictionary it keeps its previous value.
            currentItemModel = gameAssetsList[0];
        }
    }

    private void OnSelectItem(GameAsstesItemModel itemModel)
    {
        // The previous item is deselected before the new one is marked, so the old highlight is
        // cleared first.
        if (currentItemModel != null)
        {
            currentItemModel.IsSelect = false;
        }

        currentItemModel = itemModel;
        currentItemModel.IsSelect = true;

        NotifyRelatedPropertyChanged();
    }

    /// <summary>
    /// Raises change notifications for the six properties derived from currentItemModel; call it
    /// after every change of currentItemModel.
    /// </summary>
    private void NotifyRelatedPropertyChanged()
    {
        NotifyPropertyChanged("AssetName");
        NotifyPropertyChanged("AssetInfo");
        NotifyPropertyChanged("BigAssetImageName");
        NotifyPropertyChanged("ShadowAssetName");
        NotifyPropertyChanged("UnlockDiamond");
        NotifyPropertyChanged("IsAssetUnlock");
    }

    /// <summary>
    /// Looks the unlock item ID up in the currency unlock table and returns that entry's count as
    /// the diamond price.
    /// </summary>
    private int GetDiamondByUnlockItemID(string item)
    {
        CurrencyUnlockData currencyData = null;
        GameDataSet.Instance.currencyUnlockDataDictionary.TryGetValue(item, out currencyData);
        return currencyData.count;
    }

    /// <summary>
    /// The checks run in order: item open, enough currency, not already unlocked; the first failure
    /// opens a hint box and returns. With Gold 50 and a price of 80, for example, the second check
    /// opens the box and no request is sent.
    /// </summary>
    private void UnlockAsstesItem()
    {
        string itemID = currentItemModel.AssetItemID;
        ItemType itemType = currentItemModel.ItemState;
        int diamond = GetDiamondByUnlockItemID(currentItemModel.UnlockItemID);

        //是否已开放
        if (!currentItemModel.IsCanUnlock)
        {
            MessageBoxManager.MessageBoxArgs messageBoxArgs = new MessageBoxManager.MessageBoxArgs();
            messageBoxArgs.messageText = "该物品暂未开放！";
            messageBoxArgs.resultCallback = OnMessageBoxResult;

            MessageBoxManager.Instance.Open(ScreenPanelsContainer.HintMessageBox, messageBoxArgs);
            return;
        }

        //判断钻石是否足够
        if (PlayerCharacter.Instance.Gold < diamond)
        {
            MessageBoxManager.MessageBoxArgs messageBoxArgs = new MessageBoxManager.MessageBoxArgs();
            messageBoxArgs.messageText = "钻石不足！";
            messageBoxArgs.resultCallback = OnMessageBoxResult;

            MessageBoxManager.Instance.Open(ScreenPanelsContainer.HintMessageBox, messageBoxArgs);
            return;
        }
        //判断是否已解锁
        if (BagManager.Instance.InventoryMsg.UnlockItems.ContainsKey(itemID))
        {
            MessageBoxManager.MessageBoxArgs messageBoxArgs = new MessageBoxManager.MessageBoxArgs();
            messageBoxArgs.messageText = "该物品已解锁！";
            messageBoxArgs.resultCallback = OnMessageBoxResult;

            MessageBoxManager.Instance.Open(ScreenPanelsContainer.HintMessageBox, messageBoxArgs);
            return;
        }

        // Effects, sound and the analytics event fire before the server request.
        ParticleController.Instance.PlayUnlockAssetsfx();
        GameAudioManager.Instance.PlaySingleAudio("UnlockStory");
        
        var unlockGPE = new UnlockGPE { GPEID = itemID };
        AnalyticsManager.Instance.SendEvent(unlockGPE);

        ClientService.Instance.ServerService.UnlockItems(itemID, itemType, diamond);
        // The item is marked unlocked locally right after the request is sent, without waiting for
        // Instance_ReplyUnlockItemsEvent.
        currentItemModel.IsUnlock = true;
        currentItemModel.SetColor = "Unlock";
    }

    /// <summary>
    /// Closes the hint box whatever result the user picks.
    /// </summary>
    private void OnMessageBoxResult(MessageBoxResult result)
    {
        MessageBoxManager.Instance.CloseCurrentMessagebox(true);
    }

    private bool CanUnlockAsstes()
    {
        return true;
    }

    /// <summary>
    /// Clearing Filter on the old view stops it from calling FilterItem after it is replaced; Sort
    /// is cleared as well.
    /// </summary>
    private void SetGameAssetsCollectionView(ICollectionView value)
    {
        if (collectionView != null)
        {
            collectionView.Sort = null;
            collectionView.Filter = null;
        }

        collectionView = value;
        if (collectionView != null)
        {
            collectionView.Filter = FilterItem;
        }

        RefreshCollectionView();
    }

    private void RefreshCollectionView()
    {
        if (collectionView != null)
        {
            collectionView.Refresh();
        }
    }

    /// <summary>
    /// Keeps an item only when its ItemState matches the current category; Plant maps to
    /// ItemType.Equipment, and any state not listed hides every item.
    /// </summary>
    private bool FilterItem(object obj)
    {
        GameAsstesItemModel itemModel = obj as GameAsstesItemModel;
        bool result = false;

        switch (currentState)
        {
            case GameAssetState.Building:
                if (itemModel.ItemState == ItemType.Building)
                {
                    result = true;
                }
                break;

            case GameAssetState.Car:
                if (itemModel.ItemState == ItemType.Car)
                {
                    result = true;
                }
                break;

            case GameAssetState.Plant:
                if (itemModel.ItemState == ItemType.Equipment)
                {
                    result = true;
                }
                break;

            case GameAssetState.People:
                if (itemModel.ItemState == ItemType.Person)
                {
                    result = true;
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Analytics payload carrying the ID of the asset being unlocked.
    /// </summary>
    private class UnlockGPE
    {
        public string GPEID;
    }
}

/*
 * Runs the main menu screen as a data-bound view model: Start loads flags, virtual head icons,
 * game scenes, player level and the reward-ad timer, builds the commands, and registers the object
 * as a binding source under BindName. Starting a game goes from a scene command to SelectGameType,
 * through an optional power-up message box, to FindVirtualPlayer, which hands StartGameAction to
 * the matching view model as its callback. Update drives the reward-ad countdown bar, the
 * experience-gain animation and the Escape exit flow. Server replies and bag unlock changes reach
 * the class through event handlers added in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using Dravetix;
using Dravetix.DataBinding;
using Dravetix.ColorRoad;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System;

public class MainMenuViewModel : BindableMonoBehaviour
{
    //A policy to handle flags, I don't like this, but it works anyway.
    public string[] flags;

    //Constant
    public const string BindName = "MainMenuViewModel";

    //Fields
    //---Instance
    public int viewAdReward = 20;
    private bool clickSettingButton;
    /// <summary>
    /// Set once ExpAscendEffect has reached its target, so the animation and its particle effect
    /// run only once per load.
    /// </summary>
    private bool isLastTimeAscendExp;
    public float waitTime = 0.2f;
    private LevelState currentLevelState;
    private float expProgress;
    /// <summary>
    /// Holds the progress value the experience bar animates toward. LoadPlayerData first stores the
    /// reward's share of the level in it, then swaps in the player's current progress.
    /// </summary>
    private float aimAscend;
    private string playerName;
    private string playerIcon;
    private string musicToggle;
    private string musicEffectToggle;
    private bool pressEscapeKey;
    private bool disableChangeName;
    /// <summary>
    /// Keeps OpenBanner and CloseBanner paired, so repeated open or close requests for the banner
    /// ad do nothing until the opposite call.
    /// </summary>
    private bool bannerOpen;

    //---Virtual Ads
    private float adProgress;
    private string adRemainTime;
    /// <summary>
    /// Drives the reward-ad button. Valid means a video can be watched, CountDown means the wait
    /// since the last reward is still running, Invalid means no video is available, and None means
    /// an ad is in flight.
    /// </summary>
    private AdState currentAdState;
    /// <summary>
    /// Seconds the countdown bar covers. Update sets AdProgress to 1 - timer / maxTime and clamps
    /// it at 0, so a timer of 60 gives 0.8 and a timer of 300 or more gives 0.
    /// </summary>
    private float maxTime = 300f;
    /// <summary>
    /// Handle of the running DoTimeTick coroutine, kept so the claim-reward handler can stop it
    /// before starting a fresh one.
    /// </summary>
    private Coroutine timeTickTask;
    /// <summary>
    /// Wait required between reward claims, built in LoadMainMenuADRewardData from
    /// Config.NormalRewardSpan minutes.
    /// </summary>
    private TimeSpan rewardGotSpan;
    /// <summary>
    /// Seconds counted toward maxTime for the progress bar. It is seeded with the already elapsed
    /// time on load and reset to 0 after a successful claim.
    /// </summary>
    private float timer;

    //---Flags
    private string currentFlagIcon;
    private bool currentIsHeadFlag;

    //---Flag event
    private BooleanEvent flyTrigger = new BooleanEvent();

    //---DataPolicys
    private ObservableList<FlagItemModel> flagItemList;
    /// <summary>
    /// LoadFlagData searches this list after flagItemList when it restores the saved flag.
    /// </summary>
    private ObservableList<FlagItemModel> virtualHeadList;
    private ObservableList<GameSceneItemModel> gameSceneList;
    /// <summary>
    /// Maps each scene key from the game data set to its model, so unlock notifications can update
    /// the right scene without scanning the list.
    /// </summary>
    private Dictionary<string, GameSceneItemModel> gameSceneDic;
    /// <summary>
    /// The bound view of the scene list; the sort and filter are attached to it and detached again
    /// when it is replaced.
    /// </summary>
    private ICollectionView gameSceneListCollection;

    private bool openFlagWindow;
    /// <summary>
    /// The flag model shown as selected; OnSelectedFlag clears its Selected flag before marking the
    /// next one.
    /// </summary>
    private FlagItemModel currentFlagModel;
    private PowerUpType selectedPowerUp;
    /// <summary>
    /// Game mode picked by the last Enter command; StartGameAction reads it to choose the base
    /// scene and analytics event.
    /// </summary>
    private GameType startGameType;
    private int choosePowerUpTimes;
    private bool haveSigned;
    /// <summary>
    /// Becomes true after one power-up ad finishes; from then on ChoosePowerUp switches power-ups
    /// without asking for another ad.
    /// </summary>
    private bool powerUpAdHide;
    private int selectedIndex;
    /// <summary>
    /// Scene the next game will load; null until a scene is selected, which keeps the Enter
    /// commands disabled through VerifySceneValid.
    /// </summary>
    private GameSceneItemModel currentGameScene;

    public bool PowerUpAdHide
    {
        get => powerUpAdHide;
        set => SetProperty(ref powerUpAdHide, value);
    }

    public bool OpenFlagWindow
    {
        get => openFlagWindow;
        set => SetProperty(ref openFlagWindow, value);
    }

    //Properties

    public string CurrentFlagIcon
    {
        get => currentFlagIcon;
        set => SetProperty(ref currentFlagIcon, value);
    }

    public bool CurrentIsHeadFlag
    {
        get => currentIsHeadFlag;
        set => SetProperty(ref currentIsHeadFlag, value);
    }

    public ObservableList<FlagItemModel> FlagItemList
    {
        get => flagItemList;
        set => SetProperty(ref flagItemList, value);
    }

    public ObservableList<FlagItemModel> VirtualHeadList
    {
        get => virtualHeadList;
        set => SetProperty(ref virtualHeadList, value);
    }

    public BooleanEvent FlyTrigger
    {
        get => flyTrigger;
        set => SetProperty(ref flyTrigger, value);
    }

    public float AdProgress
    {
        get => adProgress;
        set => SetProperty(ref adProgress, value);
    }

    public string AdRemainTime
    {
        get => adRemainTime;
        set => SetProperty(ref adRemainTime, value);
    }

    public AdState CurrentAdState
    {
        get => currentAdState;
        set => SetProperty(ref currentAdState, value);
    }

    public ObservableList<GameSceneItemModel> GameSceneList
    {
        get => gameSceneList;
        set => SetProperty(ref gameSceneList, value);
    }

    /// <summary>
    /// Write-only: the binding layer hands the view over, and SetgameSceneListCollectionView
    /// attaches the sort and filter and picks a default scene.
    /// </summary>
    public ICollectionView GameSceneListCollection
    {
        set => SetgameSceneListCollectionView(value);
    }

    public LevelState CurrentLevelState
    {
        get => currentLevelState;
        set => SetProperty(ref currentLevelState, value);
    }

    /// <summary>
    /// Concatenating with string.Empty turns the numeric experience value into text for binding.
    /// </summary>
    public string CurrentExp => PlayerCharacter.Instance.PlayerMsg.CurrentLevelExp + string.Empty;

    public float ExpProgress
    {
        get => expProgress;
        set => SetProperty(ref expProgress, value);
    }

    public string NextLevelExp => PlayerCharacter.Instance.NextLevelExp + string.Empty;

    /// <summary>
    /// Computed on every read from the change-name reward video's availability; it is re-notified
    /// after a name change and after the failure hint, so bound controls read it again.
    /// </summary>
    public bool DisableChangeName
    {
        get
        {
            var adScene = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.ChangeName);
            if(!AdvertisementManager.Instance.IsRewardVideoAvailable(adScene.AdSceneID))
            {
                return true;
            }
            return false;
        }
    }

    public string PlayerName
    {
        get => playerName;
        // An empty value or one longer than five characters is ignored. Otherwise a change-name ad
        // is shown, and the name is stored, sent to the server and followed by a DisableChangeName
        // refresh only when the ad finishes and the value actually differs. Until then the getter
        // keeps returning the old name.
        set
        {
            if (value.Length > 5 || string.IsNullOrEmpty(value)) return;
            var adScene = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.ChangeName);
            AdvertisementManager.Instance.Show(adScene.AdSceneID, adScene.ItemAdsType, (result) => {
                if (result != AdsResult.Finished) return;
                if (SetProperty(ref playerName, value))
                {
                    ClientService.Instance.ServerService.SetUsername(PlayerName);
                    NotifyPropertyChanged(nameof(DisableChangeName));
                }
            });  
        }
    }

    public string PlayerIcon
    {
        get => playerIcon;
        set => SetProperty(ref playerIcon, value);
    }

    public bool ClickSettingButton 
    { 
        get => clickSettingButton; 
        set => SetProperty(ref clickSettingButton,value); 
    }

    public PowerUpType SelectedPowerUp
    {
        get => selectedPowerUp;
        set => SetProperty(ref selectedPowerUp, value);
    }

    public bool HaveSigned
    {
        get=> haveSigned;
        set=> SetProperty(ref haveSigned,value);
    }

    public bool ClaimedAllReward => SignInViewModel.Instance.ClaimedAllReward;

    /// <summary>
    /// When the index changes, the first scene in gameSceneList with that Index is selected; if
    /// none matches, the current scene stays selected.
    /// </summary>
    public int SelectedIndex
    {
        get=> selectedIndex;
        set
        {
            if(SetProperty(ref selectedIndex,value))
            {
                foreach(var scene in gameSceneList)
                {
                    if(scene.Index == value)
                    {
                        OnSelectedScene(scene);
                        break;
                    }
                }
               
            }
        }
    }

    //Commands
    public ICommand EnterAvatarPanel { get; set; }

    public ICommand EnterGame { get; set; }

    public ICommand EnterSoloGame { get; set; }

    public ICommand EnterBattleGame { get; set; }

    public ICommand EnterAssetsPanel { get; set; }

    public ICommand OnClickSetting { get; set; }

    public ICommand OnCloseSetting { get; set; }

    public ICommand OnClickElse { get; set; }

    public ICommand RandomNameButton { get; set; }

    public ICommand ChooseCurrentAvatar { get; set; }

    public ICommand ViewAd { get; private set; }

    public ICommand EnterFlagPanel { get; private set; }

    public ICommand OpenSignInMessageBox { get; private set; }

    public ICommand UnEquipPowerUp { get; set; }

    public ICommand ScaleUpPowerUp { get; set; }

    public ICommand SpeedUpPowerUp { get; set; }

    public ICommand StartGame { get; set; }

    public ICommand ExitChoosePowerUp { get; set; }

    public ICommand CantChangeNameHint { get; set; }

    //externals
    private Dravetix.Platform.Android.WBServiceProvider wbProvider;

    private static MainMenuViewModel instance;
    /// <summary>
    /// Lazily looks the component up in the scene when no instance is cached. Awake sets the cache
    /// and OnDisable clears it, so a disabled menu is searched for again on the next access.
    /// </summary>
    public static MainMenuViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(MainMenuViewModel)) as MainMenuViewModel;
                if (!instance)
                {
                    Debug.Log("Can not find MainMenuViewModel instance");
                }
            }
            return instance;
        }
    }
  
    //Built-in Func
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Both flag lists must exist before LoadFlagData runs, because it adds to them and searches
    /// them.
    /// </summary>
    private void Start()
    {
        //Load DataService & set Bind source
        wbProvider = Dravetix.Platform.Android.WBServiceProvider.Instance;

        flagItemList = new ObservableList<FlagItemModel>();
        virtualHeadList = new ObservableList<FlagItemModel>();

        // When the stored head icon indexes fail the check, loading is deferred: VerifyVirtualData
        // requests new indexes and the reply handler calls LoadFlagData instead.
        if (VerifyVirtualData())
        {
            LoadFlagData(PlayerCharacter.Instance.PlayerMsg.VirtualHeadIcons.headIconsIndex);
        }
        LoadMainMenuADRewardData();
        LoadGameSceneData();
        LoadPlayerData();

        //Bind Command
        EnterAvatarPanel = new RelayCommand(() => {
            ScreenManagerEx.Instance.PushState("SkinMenu");
        });

        // The three Enter commands share VerifySceneValid as their can-execute check, so they stay
        // disabled until an unlocked scene is selected.
        EnterGame = new RelayCommand(() =>
        {
            SelectGameType(GameType.NomalGame);
        },
        VerifySceneValid
        );

        EnterSoloGame = new RelayCommand(() =>
        {
            SelectGameType(GameType.SoloGame);
        },
        VerifySceneValid
        );

        EnterBattleGame = new RelayCommand(() =>
        {
            SelectGameType(GameType.BattleGame);
        },
        VerifySceneValid
        );

        EnterAssetsPanel = new RelayCommand(() =>
        {
            ScreenManagerEx.Instance.PushState("GameAssetsMenu");
        });

        OnClickSetting = new RelayCommand(OnClikSettingButton);
        OnCloseSetting = new RelayCommand(OnCloseSettingButton);
        OnClickElse = new RelayCommand(OnCloseSettingButton);

        RandomNameButton = new RelayCommand(() =>
        {
            // Assigning through the PlayerName setter means a random name also goes through the
            // length check and the change-name ad.
            PlayerName = PlayerCharacter.Instance.GetRandomName();
        },CanChangeName);

        ViewAd = new RelayCommand(ViewRewardAd);

        EnterFlagPanel = new RelayCommand(OnOpenFlags);

        OpenSignInMessageBox = new RelayCommand(OpenSignInMenu);

        UnEquipPowerUp = new RelayCommand(() => { ChoosePowerUp(PowerUpType.None); });

        ScaleUpPowerUp = new RelayCommand(() => { ChoosePowerUp(PowerUpType.ScaleUp); });

        SpeedUpPowerUp = new RelayCommand(() => { ChoosePowerUp(PowerUpType.SpeedUp); });

        StartGame = new RelayCommand(FindVirtualPlayer);

        // Closes the power-up message box without starting a game.
        ExitChoosePowerUp = new RelayCommand(() => { MessageBoxManager.Instance.CloseCurrentMessagebox(true); });

        CantChangeNameHint = new RelayCommand(() => {
            ToastViewModel.Instance.ShowText("改名失败");
            NotifyPropertyChanged(nameof(DisableChangeName));
        });    
        // On the day's first game the sign-in menu opens when SignIn returns true; SignIn is then
        // asked again, and HaveSigned is set when that call returns false.
        if(PlayerCharacter.Instance.PlayerMsg.DailyFirstGame)
        {
            if( SignInViewModel.Instance.SignIn())
            {
                OpenSignInMenu();
                
            }
         
        }
        if(!SignInViewModel.Instance.SignIn())
        {
            HaveSigned = true;
        }

        // The binding source is registered only after the lists, the player data and every command
        // exist.
        BindingManager.Instance.AddSource(this, BindName);
        Dravetix.Platform.ServiceProviderManager manager = Dravetix.Platform.ServiceProviderManager.Instance;
        if (manager != null)
        {
            manager.OnGameExitComplete += OnGameExitComplete;
            manager.OnShowGameExitComplete += OnShowGameExitComplete;
        }
        BagManager.Instance.UnlockItemDictionary.CollectionChanged += UnlockItemDictionary_CollectionChanged;
        ClientService.Instance.ReplyClaimNormalRewardEvent += Instance_ReplyClaimNormalRewardEvent;
        OpenBanner();
        // The banner is opened and closed through the two callbacks registered for the MainMenu
        // state, so it follows that screen as it is entered and left.
        ScreenManagerEx.Instance.RegisterStateEvent("MainMenu", () =>
        {
            OpenBanner();
        }, () =>
        {
            CloseBanner();
        });
    }

    /// <summary>
    /// Clears the cached singleton so Instance does not keep returning a disabled menu.
    /// </summary>
    private void OnDisable()
    {
        instance = null;
    }

    private bool CanChangeName()
    {
        return true;
    }

    private void Update()
    {
        //Listen KeyEvent
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // pressEscapeKey is set by GameExit and cleared when the exit is answered or asked, so a
            // repeated Escape release does not call GameExit again meanwhile.
            if (!pressEscapeKey)
                GameExit();

        }

        // Only the countdown state advances the bar. Unscaled time keeps it moving when the time
        // scale is changed.
        if(currentAdState == AdState.CountDown)
        {
            timer += Time.unscaledDeltaTime;
            AdProgress = Mathf.Max(1f - timer / maxTime, 0f);
        }

        // The experience animation runs only when a rank record exists and carries a non-zero
        // currency reward.
        if (RewardGetter.Instance.rankInfoRecord == null)
        { return; }
        if (RewardGetter.Instance.rankInfoRecord.rankCurrencyReward == 0)
        { return; }

        ExpAscendEffect();
    }

    /// <summary>
    /// Removes the same handlers that Start added, so the shared managers do not call back into a
    /// destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
        ClientService.Instance.ReplyClaimNormalRewardEvent -= Instance_ReplyClaimNormalRewardEvent;
        BagManager.Instance.UnlockItemDictionary.CollectionChanged -= UnlockItemDictionary_CollectionChanged;
        Dravetix.Platform.ServiceProviderManager manager = Dravetix.Platform.ServiceProviderManager.Instance;
        if (manager != null)
        {
            manager.OnGameExitComplete -= OnGameExitComplete;
            manager.OnShowGameExitComplete -= OnShowGameExitComplete;
        }
    }

    /// <summary>
    /// 点击到虚拟人对战面板
    /// </summary>
    private void FindVirtualPlayer()
    {
        // Closes the power-up box if it is open, then opens the search box; StartGameAction runs
        // as the search's callback.
        MessageBoxManager.Instance.CloseCurrentMessagebox(true);
        MessageBoxManager.Instance.Open("VirtualFindMessageBox", ScreenPanelsContainer.DummyMsgBoxArgs);
        VirtualFindPlayerViewModel.Instance.FindVirtualPlayer(startGameType,StartGameAction);
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    private void StartGameAction()
    {
        // Loads the mode's base scene together with the selected scene's assets. For example,
        // BattleGame loads "BattleRoyale" with the current scene's SceneName and sends
        // "StartBattleRoyale".
        if (currentGameScene == null) return;
        var currentScene = currentGameScene.NestData.SceneName;
        switch (startGameType)
        {
            case GameType.NomalGame:
                LevelLoaderManager.LoadScene("City", currentScene);
                AnalyticsManager.Instance.SendEvent("StartGame");
                break;

            case GameType.BattleGame:
                LevelLoaderManager.LoadScene("BattleRoyale", currentScene);
                AnalyticsManager.Instance.SendEvent("StartBattleRoyale");
                break;

            case GameType.SoloGame:
                LevelLoaderManager.LoadScene("SoloMode", currentScene);
                AnalyticsManager.Instance.SendEvent("StartSoloGame");
                break;
        }
        // After the load is requested, the banner is closed, the chosen power-up is handed to the
        // player's controller, and the scene type and assets are recorded globally for the game
        // scene to read.
        CloseBanner();
        PlayerPowerUpController.Instance.AddPowerUp(SelectedPowerUp);
        GlobalInfoManager.Instance.CurrentGameSceneType = currentGameScene.NestData.SceneType;
        GlobalInfoManager.Instance.CurrentSceneAssets = currentScene;
        AnalyticsManager.Instance.SendEvent(currentScene);
    }

    /// <summary>
    /// 游戏前选择增益道具
    /// </summary>
    /// <param name="type"></param>
    private void ChoosePowerUp(PowerUpType type)
    {
        // Choosing the power-up that is already selected does nothing, so no ad is shown for it.
        if (SelectedPowerUp == type)
            return;
        // Once a power-up ad has been watched, switching is free.
        if (PowerUpAdHide)
        {
            SelectedPowerUp = type;
            return;
        }
        // Otherwise the choice takes effect only after a finished ad. An unavailable video ignores
        // the click, and on a finished ad the change is counted toward the view-video objective.
        var adScene = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.StartGemePowerUp);
        if (!AdvertisementManager.Instance.IsRewardVideoAvailable(adScene.AdSceneID)) return;
        AdvertisementManager.Instance.Show(adScene.AdSceneID, adScene.ItemAdsType, (result) => {

            if ((result) != AdsResult.Finished) return;
            PowerUpAdHide = true;
            SelectedPowerUp = type;
            AnalyticsManager.Instance.SendEvent("StartGemePowerUpAD");
            LocalServerService.Instance.objectiveManager.PostEvent(KPIType.ViewRewardVideo, 1);
        });
    }

    /// <summary>
    /// 验证是否显示选择游戏类型界面
    /// </summary>
    /// <returns></returns>
    private bool VerifyPowerUpAdAvalible()
    {
        var adScene = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.StartGemePowerUp);
        if (!AdvertisementManager.Instance.IsRewardVideoAvailable(adScene.AdSceneID)) return false;      
        return true;
    }


    /// <summary>
    /// 验证是否显示选择游戏类型界面
    /// </summary>
    /// <returns></returns>
    private void SelectGameType(GameType type)
    {
        // The power-up resets to None for every new start. The selection box opens only when a
        // power-up ad can be shown; otherwise the search starts at once with no power-up.
        startGameType = type;
        SelectedPowerUp = PowerUpType.None;
        if (VerifyPowerUpAdAvalible())
        {
            MessageBoxManager.Instance.Open("SelectPowerUpMessageBox", ScreenPanelsContainer.DummyMsgBoxArgs);
        }
        else
        {
            FindVirtualPlayer();
        }
    }


    //验证场景是否选中
    private bool VerifySceneValid()
    {
        // A scene counts as playable only when one is selected and unlocked.
        return currentGameScene != null && currentGameScene.IsUnlock;
    }

    /// <summary>
    /// Acts only from the Invalid state, re-checking availability and moving to Valid once a reward
    /// video can be shown.
    /// </summary>
    private void CheckAdState()
    {
        if (currentAdState != AdState.Invalid) return;
        var adData = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.Reward);
        if (!AdvertisementManager.Instance.IsRewardVideoAvailable(adData.AdSceneID))
        {
            CurrentAdState = AdState.Invalid;
            return;
        }
        else
        {
            CurrentAdState = AdState.Valid;
        }
    }

    /// <summary>
    /// Adds one model per entry in flags, then one per head icon index, then selects the saved
    /// flag. The saved name is matched against flagItemList first and then virtualHeadList.
    /// </summary>
    private void LoadFlagData(List<int> container)
    {

        foreach(var flag in flags)
        {
            var flagModel = new FlagItemModel();
            flagModel.IconName = flag;
            flagModel.Selected = false;
            flagModel.IsHeadIcon = false;
            // The lambda captures the model created in this iteration, so each item's command
            // selects its own flag.
            flagModel.SelectCommand = new RelayCommand((() =>
            {
                OnSelectedFlag(flagModel);
            }));
            flagItemList.Add(flagModel);
        }

        LoadVirtualData(container);
      
        //Init selected Flag
        var name = PlayerCharacter.Instance.PlayerMsg.FlagName;
        // With no saved flag name, the first entry of flags is used, so flags needs at least one
        // entry in that case.
        if (string.IsNullOrEmpty(name))
        {
            name = flags[0];
        }
        // Selecting at load also goes through OnSelectedFlag, which sends the flag to the server
        // and logs the change event.
        foreach (var flagModel in flagItemList)
        {
            if (flagModel.IconName == name)
            {
                OnSelectedFlag(flagModel);
                return;
            }
        }
        foreach (var virtualHead in virtualHeadList)
        {
            if (virtualHead.IconName == name)
            {
                OnSelectedFlag(virtualHead);
                break;
            }
        }
    } 


    /// <summary>
    /// Checks the stored head icon indexes: any index above 199 triggers a new random-head request,
    /// one request for each such index.
    /// </summary>
    bool VerifyVirtualData()
    {
        bool isWrongData = false;
        var datas = PlayerCharacter.Instance.PlayerMsg.VirtualHeadIcons.headIconsIndex;
        foreach (var index in datas)
        {
            if (index > 199)
            {
                ClientService.Instance.ServerService.RandomVirtualHead();
                isWrongData = true;
            }
        }
        // A list of the wrong length is also replaced, but only when no index was out of range, so
        // one request is made for it.
        if(!isWrongData && datas.Count!=Config.VirtualHeadCount)
        {
            ClientService.Instance.ServerService.RandomVirtualHead();
            isWrongData = true;
        }
        // The reply handler is subscribed before returning false; it unsubscribes itself on the
        // first reply and then loads the flags.
        if(isWrongData)
        {
            ClientService.Instance.ReplyRandomVirtualHeadEvent += Instance_ReplyRandomVirtualHeadEvent;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Turns each index into a sprite name through VirtualHeadController and adds it to
    /// flagItemList as a head icon, so flags and heads share one list.
    /// </summary>
    private void LoadVirtualData(List<int> container)
    {
        foreach (var index in container)
        {
            var spName = VirtualHeadController.Instance.GetSpriteNameByIndex(index);

            var flagModel = new FlagItemModel();
            flagModel.IconName = spName;
            flagModel.Selected = false;
            flagModel.IsHeadIcon = true;
            flagModel.SelectCommand = new RelayCommand((() =>
            {
                OnSelectedFlag(flagModel);
            }));
            flagItemList.Add(flagModel);
        }

    }

    /// <summary>
    /// If the full wait has passed since the last reward, the button becomes Valid or Invalid from
    /// the video's availability. Otherwise the countdown starts from the time already spent.
    /// </summary>
    private void LoadMainMenuADRewardData()
    {
        rewardGotSpan = new TimeSpan(0, Config.NormalRewardSpan, 0);

        var elapsedSpan = TimeUtility.Now() - PlayerCharacter.Instance.PlayerMsg.LastRewardTime;
        if (elapsedSpan >= rewardGotSpan)
        {
            var adData = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.Reward);
            if (!AdvertisementManager.Instance.IsRewardVideoAvailable(adData.AdSceneID))
            {
                CurrentAdState = AdState.Invalid;
                return;
            }
            else
            {
                CurrentAdState = AdState.Valid;
            }
        }
        else
        {
            CurrentAdState = AdState.CountDown;
            var delta = rewardGotSpan - elapsedSpan;
            // Only the minutes and seconds parts are shown. A span of 5 minutes with 3:20 elapsed
            // leaves 1:40 and displays "01:40".
            AdRemainTime = $"{delta.Minutes:00}:{delta.Seconds:00}";

         
            // Seeding the timer with the elapsed seconds makes the bar start part-way: 200 seconds
            // gives AdProgress 1 - 200/300, about 0.33.
            timer = (float)elapsedSpan.TotalSeconds;
            timeTickTask = StartCoroutine(DoTimeTick());
        }
    }

    private void OpenSignInMenu() {
        MessageBoxManager.Instance.Open("SignInMenu", ScreenPanelsContainer.DummyMsgBoxArgs);
    }

    /// <summary>
    /// Toggles the flag window. Closing returns at once, and each opening also shows the pause-game
    /// ad, whose result is ignored.
    /// </summary>
    private void OnOpenFlags()
    {
        if(OpenFlagWindow)
        {
            OpenFlagWindow = false;
            return;
        }
        else
        {
            OpenFlagWindow = true;
        }
        var adScene = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.PauseGame);
        AdvertisementManager.Instance.Show(adScene.AdSceneID, adScene.ItemAdsType, (result) => {
        });
    }


    /// <summary>
    /// Updates the bound icon and head flag, sends the choice to the server, and moves the Selected
    /// mark from the previous model to this one.
    /// </summary>
    private void OnSelectedFlag(FlagItemModel model)
    {
        CurrentFlagIcon = model.IconName;
        CurrentIsHeadFlag = model.IsHeadIcon;
        ClientService.Instance.ServerService.ChangePlayerFlag(model.IconName);
        if(currentFlagModel!=null)
        {
            currentFlagModel.Selected = false;
        }
        currentFlagModel = model;
        model.Selected = true;
        AnalyticsManager.Instance.SendEvent("ChangeFlag");
    }

    /// <summary>
    /// Checks once per real-time second against the stored last reward time rather than counting
    /// ticks, so the countdown stays correct after pauses.
    /// </summary>
    private IEnumerator DoTimeTick()
    {
        while(true)
        {
            yield return new WaitForSecondsRealtime(1);
            var now = TimeUtility.Now();
            var elapsedSpan = now - PlayerCharacter.Instance.PlayerMsg.LastRewardTime;
            if (elapsedSpan >= rewardGotSpan)
            {
                StopCoroutine(timeTickTask);
                var adData = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.Reward);
                if (!AdvertisementManager.Instance.IsRewardVideoAvailable(adData.AdSceneID))
                {
                    CurrentAdState = AdState.Invalid;
                    yield return null;
                }
                CurrentAdState = AdState.Valid;
            }
            else
            {
                CurrentAdState = AdState.CountDown;
                var delta = rewardGotSpan - elapsedSpan;
                // The remaining time text is refreshed on every tick while the wait is still
                // running.
                AdRemainTime = $"{delta.Minutes:00}:{delta.Seconds:00}";
            }
        }
    }

    /// <summary>
    /// Only additions are handled. Each new entry is cast to a key and unlock item pair, the
    /// matching scene model is updated, and an UnlockScene analytics event is sent.
    /// </summary>
    private void UnlockItemDictionary_CollectionChanged(object obj, NotifyCollectionChangedEventArgs arg)
    {
        if (arg.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (var item in arg.NewItems)
            {
                var pair = (KeyValuePair<string, UnlockItem>)item;
                // A key that is not a known scene is skipped; the rest of the batch is still handled.
                if (!gameSceneDic.ContainsKey(pair.Key))
                    continue;
                gameSceneDic[pair.Key].UpdateMessage(pair.Value);
                var sceneData = new UnlockScene() { SceneID = pair.Key };
                AnalyticsManager.Instance.SendEvent(sceneData);
            }

        }
    }

    #region EventHandle
    /// <summary>
    /// Unsubscribes before loading, so a later reply cannot add the flags a second time.
    /// </summary>
    private void Instance_ReplyRandomVirtualHeadEvent(InventoryResult result, VirtualHeadData message)
    {
        ClientService.Instance.ReplyRandomVirtualHeadEvent -= Instance_ReplyRandomVirtualHeadEvent;
        LoadFlagData(message.headIconsIndex);
    }

    /// <summary>
    /// A successful claim restarts the countdown: any running tick coroutine is stopped and a new
    /// one started, and the bar is reset to full.
    /// </summary>
    private void Instance_ReplyClaimNormalRewardEvent(int count, InventoryResult result)
    {
        if(result == InventoryResult.Success)
        {
            CurrentAdState = AdState.CountDown;

            if(timeTickTask!=null)
            {
                StopCoroutine(timeTickTask); 
                timeTickTask = null;
            }
            timeTickTask = StartCoroutine(DoTimeTick());
            timer = 0;
            // The literal text matches a 300-second wait; DoTimeTick replaces it with the computed
            // time on its first tick.
            AdRemainTime = "05:00";
        }
        
    }

    private void ViewRewardAd()
    {
        // The state moves to None before the ad is shown, which blocks a second tap; if no video
        // is available or it is not finished, it goes back to Valid so the button works again.
        if (currentAdState != AdState.Valid) return;
        timer = 0;
        CurrentAdState = AdState.None;
        var adData = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.Reward);
        if (!AdvertisementManager.Instance.IsRewardVideoAvailable(adData.AdSceneID))
        {
            CurrentAdState = AdState.Valid;
            return;
        }
        // After a finished ad the state stays None until the server's claim reply moves it to
        // CountDown; FlyTrigger fires first for the reward animation.
        AdvertisementManager.Instance.Show(adData.AdSceneID, adData.ItemAdsType, (result) => {
            if (result == AdsResult.Finished)
            {
               
                AnalyticsManager.Instance.SendEvent("MainMenuRewardAD");
                FlyTrigger.Invoke(true);
                ClientService.Instance.ServerService.ClaimNormalReward(viewAdReward);
                LocalServerService.Instance.objectiveManager.PostEvent(KPIType.ViewRewardVideo, 1);
            }
            else
            {
                CurrentAdState = AdState.Valid;
            }
        });
    }
    #endregion

    /// <summary>
    /// Builds the scene list and key lookup from the game data set in its enumeration order. Each
    /// model is paired with its unlock item from the bag, which is left at its default when the
    /// scene has not been unlocked.
    /// </summary>
    private void LoadGameSceneData()
    {
        gameSceneList = new ObservableList<GameSceneItemModel>();
        gameSceneDic = new Dictionary<string, GameSceneItemModel>();
        foreach (var data in GameDataSet.Instance.gameSceneDataDictionary)
        {
            BagManager.Instance.UnlockItemDictionary.TryGetValue(data.Key, out UnlockItem unlockItem);
            var sceneModel = new GameSceneItemModel(data.Value, unlockItem);
            sceneModel.SelectCommand = new RelayCommand(() =>
            {
                OnSelectedScene(sceneModel);
            });
            gameSceneList.Add(sceneModel);
            gameSceneDic.Add(data.Key, sceneModel);
        }
    }

    private void LoadPlayerData()
    {
        isLastTimeAscendExp = false;
        float totalExp = 0;
        var dic = GameDataSet.Instance.playerLevelDataDictionary;
        var innerTotalExp = PlayerCharacter.Instance.TotalExp;
        int currentLevel = 0;
        // Walks levels in dictionary order, subtracting each level's requirement from total
        // experience; the first level not fully covered is the current one. With requirements 100,
        // 200 and a total of 250, the current level is the second with 150 of 200. A total past
        // every level stays on the last one, with the surplus over its requirement.
        foreach (var pair in dic)
        {
            var data = pair.Value;
            var exp = data.Experience;
            currentLevel = pair.Key;
            if (innerTotalExp < exp)
            {
                totalExp = exp;
                break;
            }
            else
            {
                innerTotalExp -= pair.Value.Experience;
                totalExp = exp;
            }
        }

        // Without a rank record, the bar shows the leftover experience over the current level's
        // requirement.
        var record = RewardGetter.Instance.rankInfoRecord;
        if (record == null)
        {
            ExpProgress = innerTotalExp / totalExp;
        }
        else
        {
            ParticleController.Instance.PlayGoldFx(); 
            // With a rank record, the bar starts below the current progress by the reward's share
            // and ExpAscendEffect animates it back up. Progress 0.8 and a reward share of 0.3
            // start the bar at 0.5 with a target of 0.8.
            ExpProgress = PlayerCharacter.Instance.PlayerMsg.CurrentLevelExp / PlayerCharacter.Instance.NextLevelExp;
            aimAscend = RewardGetter.Instance.rankInfoRecord.rankCurrencyReward / PlayerCharacter.Instance.NextLevelExp;
            var temp = ExpProgress;
            ExpProgress -= aimAscend;
            aimAscend = temp;
        }
        UpdatePlayerIcon(currentLevel);

        // The field is written directly, so loading a name does not trigger the setter's ad and
        // server update.
        if (PlayerCharacter.Instance.PlayerName != null)
        {
            playerName = PlayerCharacter.Instance.PlayerName;
        }
        else
        {
            playerName = PlayerCharacter.Instance.GetRandomName();
        }
    }

    /// <summary>
    /// Splits the level into a star count and an icon tier: level 4 gives 4 % 3 = 1, OneStar, and
    /// (4 - 1) / 3 = 1, the second icon; level 3 gives ThreeStar with the first icon.
    /// </summary>
    private void UpdatePlayerIcon(int figureLevel)
    {
        
        int leftChangeStar = figureLevel % 3;
        // Integer division truncates toward zero, so level 0 also falls in the first tier.
        int leftChangeFigure = (figureLevel - 1) / 3;

        switch (leftChangeStar)
        {
            case 0:
                CurrentLevelState = LevelState.ThreeStar;
                break;

            case 1:
                CurrentLevelState = LevelState.OneStar;
                break;
            case 2:
                CurrentLevelState = LevelState.TwoStar;
                break;
        }

        // Tiers above 4 (level 16 and up) match no case and leave PlayerIcon unchanged.
        switch (leftChangeFigure)
        {
            case 0:
                PlayerIcon = "ICON_dengji_01";
                break;

            case 1:
                PlayerIcon = "ICON_dengji_02";
                break;

            case 2:
                PlayerIcon = "ICON_dengji_03";
                break;

            case 3:
                PlayerIcon = "ICON_dengji_04";
                break;

            case 4:
                PlayerIcon = "ICON_dengji_05";
                break;

        }
    }

    /// <summary>
    /// Moves the IsSelect mark from the previous scene to the new one; a null previous scene is
    /// skipped.
    /// </summary>
    private void OnSelectedScene(GameSceneItemModel model)
    {
        if (currentGameScene != null)
            currentGameScene.IsSelect = false;
       
        currentGameScene = model;
        currentGameScene.IsSelect = true;
    }

    private void OnClikSettingButton()
    {
        ScreenManagerEx.Instance.OpenPanel("SettingMessageBox");
    }

    private void OnCloseSettingButton()
    {
        ScreenManagerEx.Instance.ClosePanel("SettingMessageBox");
    }

    private void SetGameAssetsCollectionView(ICollectionView value)
    {

    }

    /// <summary>
    /// Eases the bar toward its target by deltaTime * 4 each frame. Once it is within 0.01, the
    /// experience effect plays and the flag stops further updates.
    /// </summary>
    private void ExpAscendEffect()
    {
        if (isLastTimeAscendExp) return;
        var maxExp = PlayerCharacter.Instance.NextLevelExp;
        if (aimAscend - ExpProgress < 0.01f)
        {
            ParticleController.Instance.PlayExpFx();
            isLastTimeAscendExp = true;
            return;
        }
        ExpProgress = Mathf.Lerp(ExpProgress, aimAscend, Time.deltaTime * 4);
    }

    /// <summary>
    /// Marks the exit as pending, shows the exit ad, and asks the platform provider to exit. The
    /// provider answers through OnGameExitComplete or OnShowGameExitComplete, and each of them
    /// clears the flag.
    /// </summary>
    private void GameExit()
    {
        pressEscapeKey = true;
        OpenExitGameAd();
        Dravetix.Platform.ServiceProviderManager.Instance.ExitGame();
    }

    /// <summary>
    /// Quits when the platform reports a confirmed exit; otherwise Escape is re-armed.
    /// </summary>
    private void OnGameExitComplete(bool isExit)
    {
        if (isExit)
        {
            Application.Quit();
        }
        pressEscapeKey = false;
    }

    /// <summary>
    /// Shows the menu's own exit confirmation; Yes closes the box and quits, any other answer just
    /// closes it.
    /// </summary>
    [ContextMenu("Exit")]
    public void OnShowGameExitComplete()
    {
        pressEscapeKey = false;
        var args = new MessageBoxManager.MessageBoxArgs();
        args.resultCallback = (result) =>
        {
            if (result == MessageBoxResult.Yes)
            {
                MessageBoxManager.Instance.CloseCurrentMessagebox(true);
                Application.Quit();
            }
            else
            {
                MessageBoxManager.Instance.CloseCurrentMessagebox(true);
            }
        };

        MessageBoxManager.Instance.Open("ExitMessagebox", args);
    }

    /// <summary>
    /// The sort and filter are removed from the previous view before the new one replaces it; a
    /// null view leaves no default scene chosen.
    /// </summary>
    private void SetgameSceneListCollectionView(ICollectionView value)
    {
        if (gameSceneListCollection != null)
        {
            gameSceneListCollection.Filter = null;
            gameSceneListCollection.Sort = null;
        }

        gameSceneListCollection = value;

        if (gameSceneListCollection == null) return;
        gameSceneListCollection.Sort = GameSceneSort;
        gameSceneListCollection.Filter = GameSceneFilter;
        gameSceneListCollection.Refresh();

        //选中第一个
        foreach(var item in gameSceneList)
        {
            // The default scene is the first unlocked one in gameSceneList's own order, not in the
            // sorted view's order.
            if(item.IsUnlock)
            {
                SelectedIndex = item.Index;
                break;
            }
        }
    }

    /// <summary>
    /// Orders scenes by NestData.Sort ascending, then free scenes before others, then unlocked
    /// before locked. Scenes equal on all three compare as 0.
    /// </summary>
    private int GameSceneSort(object left, object right)
    {
        var model1 = (left as GameSceneItemModel);
        var model2 = (right as GameSceneItemModel);
        if (model1.NestData.Sort < model2.NestData.Sort)
            return -1;
        if (model1.NestData.Sort > model2.NestData.Sort)
            return 1;
        if (model1.UnlockType == UnlockType.Free && model2.UnlockType != UnlockType.Free)
            return -1;
        if (model1.UnlockType != UnlockType.Free && model2.UnlockType == UnlockType.Free)
            return 1;
        if (model1.IsUnlock && !model2.IsUnlock)
            return -1;
        if (!model1.IsUnlock && model2.IsUnlock)
            return 1;
        return 0;
    }

    /// <summary>
    /// Accepts every scene, so the view hides nothing.
    /// </summary>
    private bool GameSceneFilter(object obj)
    {
        return true;
    }

    /// <summary>
    /// Reads the provider itself instead of the field, so it does not depend on Start having run.
    /// </summary>
    private void OpenExitGameAd()
    {
        var wbProvider = Dravetix.Platform.Android.WBServiceProvider.Instance;
        var adScene = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.ExitGame);
        wbProvider.OpenAds(adScene.AdSceneID);
    }
     
    /// <summary>
    /// Requests the main-menu banner only once until CloseBanner runs.
    /// </summary>
    private void OpenBanner()
    {
        if (bannerOpen) return;
        bannerOpen = true;
        var adScene = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
        wbProvider.OpenAds(adScene.AdSceneID);
    }

    /// <summary>
    /// The flag is cleared before the null check, so a missing provider still re-arms OpenBanner.
    /// </summary>
    private void CloseBanner()
    {
        if (!bannerOpen) return;
        bannerOpen = false;
        if (wbProvider != null)
        {
            var adScene = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
            wbProvider.CloseAds(adScene.AdSceneID);
        }
    }

    /// <summary>
    /// None is the default value and marks an ad in progress; Invalid is also the only state from
    /// which CheckAdState re-checks availability.
    /// </summary>
    public enum AdState
    {
        None = 0,
        Valid,
        CountDown,
        Invalid
    }

    /// <summary>
    /// Analytics payload carrying the key of a newly unlocked scene.
    /// </summary>
    class UnlockScene
    {
        public string SceneID;
    }
}

/*
 * Handles starting a new match from the results panels: GameAgain turns the current level mode
 * into a game type, resets the power-up and either opens the power-up choice or goes straight on.
 * Choosing a power-up needs one finished reward video, after which PowerUpAdHide lets later
 * choices switch freely. FindVirtualPlayer starts solo games directly; otherwise it opens the
 * matching box and hands StartGameAction to VirtualFindPlayerViewModel. StartGameAction loads the
 * scene for startGameType and applies SelectedPowerUp. PowerUpAdAvalible is re-checked each time
 * the results panel for the current mode raises its state event.
 */
using UnityEngine;
using Dravetix.DataBinding;
using Dravetix.ColorRoad;

public class InGameStartGameViewModel : BindableMonoBehaviour
{
    public const string BindName = "InGameStartGameViewModel";

    private PowerUpType selectedPowerUp;
    public PowerUpType SelectedPowerUp
    {
        get { return selectedPowerUp; }
        set { this.SetProperty(ref selectedPowerUp, value); }
    }

    private bool powerUpAdHide;
    public bool PowerUpAdHide
    {
        get { return powerUpAdHide; }
        set { this.SetProperty(ref powerUpAdHide, value); }
    }

    private bool powerUpAdAvalible;
    public bool PowerUpAdAvalible
    {
        get { return powerUpAdAvalible; }
        set { this.SetProperty(ref powerUpAdAvalible, value); }
    }

    private static InGameStartGameViewModel instance;

    /// <summary>
    /// Set by SelectGameType and read by FindVirtualPlayer and StartGameAction; a level mode not
    /// listed in SelectGameType leaves the previous value.
    /// </summary>
    private GameType startGameType;

    public ICommand GameAgain { get; set; }
    public ICommand UnEquipPowerUp { get; set; }
    public ICommand ScaleUpPowerUp { get; set; }
    public ICommand SpeedUpPowerUp { get; set; }
    public ICommand StartGame { get; set; }
    public ICommand ExitChoosePowerUp { get; set; }

    public static InGameStartGameViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(InGameStartGameViewModel)) as InGameStartGameViewModel;
                if (!instance)
                    Debug.Log("Can not find InGameStartGameViewModel instance");
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GameAgain = new RelayCommand(() => SelectGameType(LevelItemManager.Instance.LevelMode));
        UnEquipPowerUp = new RelayCommand(() => ChoosePowerUp(PowerUpType.None));
        ScaleUpPowerUp = new RelayCommand(() => ChoosePowerUp(PowerUpType.ScaleUp));
        SpeedUpPowerUp = new RelayCommand(() => ChoosePowerUp(PowerUpType.SpeedUp));
        StartGame = new RelayCommand(FindVirtualPlayer);
        ExitChoosePowerUp = new RelayCommand(() => { MessageBoxManager.Instance.CloseCurrentMessagebox(true); });

        // Only the results panel of the current level mode gets a listener, and it re-checks
        // reward video availability.
        switch (LevelItemManager.Instance.LevelMode)
        {
            case LevelMode.BattleRoyale:
                MessageBoxManager.Instance.RegisterStateEvent(ScreenPanelsContainer.RoyaleStatisticMenu, () => { PowerUpAdAvalible = VerifyPowerUpAdAvalible(); });
                break;
            case LevelMode.Normal:
                MessageBoxManager.Instance.RegisterStateEvent(ScreenPanelsContainer.GameSettlementMenu, () => { PowerUpAdAvalible = VerifyPowerUpAdAvalible(); });
                break;
            case LevelMode.Solo:
                MessageBoxManager.Instance.RegisterStateEvent(ScreenPanelsContainer.SoloGameSettlementMenu, () => { PowerUpAdAvalible = VerifyPowerUpAdAvalible(); });
                break;
        }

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

    private void SelectGameType(LevelMode type)
    {
        switch (type)
        {
            case LevelMode.BattleRoyale:
                startGameType = GameType.BattleGame;
                break;
            case LevelMode.Normal:
                startGameType = GameType.NomalGame;
                break;
            case LevelMode.Solo:
                startGameType = GameType.SoloGame;
                break;
        }

        // Reset before each new start, so each restart begins with no power-up chosen.
        SelectedPowerUp = PowerUpType.None;

        MessageBoxManager.Instance.CloseCurrentMessagebox(true);

        // Without an available reward video the selection box is skipped, because choosing a
        // power-up needs that ad.
        if (VerifyPowerUpAdAvalible())
            MessageBoxManager.Instance.Open(ScreenPanelsContainer.InGameSelectPowerUpMessageBox, ScreenPanelsContainer.DummyMsgBoxArgs);
        else
            FindVirtualPlayer();
    }

    private void FindVirtualPlayer()
    {
        // Solo games skip the matching box and start at once.
        if (startGameType == GameType.SoloGame)
        {
            StartGameAction();
            return;
        }

        MessageBoxManager.Instance.CloseCurrentMessagebox(true);
        MessageBoxManager.Instance.Open(ScreenPanelsContainer.InGameVirtualFindMessageBox, ScreenPanelsContainer.DummyMsgBoxArgs);

        // StartGameAction is passed as the callback for when matching completes.
        VirtualFindPlayerViewModel.Instance.FindVirtualPlayer(startGameType, StartGameAction, true);
    }

    private bool VerifyPowerUpAdAvalible()
    {
        AdvertisementItem temp = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.StartGemePowerUp);
        if (!AdvertisementManager.Instance.IsRewardVideoAvailable(temp.AdSceneID))
            return false;

        return true;
    }

    private void StartGameAction()
    {

        // The current scene asset name is sent as an analytics event and passed to the loader for
        // every game type.
        string GlobalSceneAsset = GlobalInfoManager.Instance.CurrentSceneAssets;
        AnalyticsManager.Instance.SendEvent(GlobalSceneAsset); 
        switch (startGameType)
        {
            case GameType.NomalGame:
                LevelLoaderManager.LoadScene("City", GlobalSceneAsset);
                AnalyticsManager.Instance.SendEvent("StartGame");
                break;
            case GameType.BattleGame:
                LevelLoaderManager.LoadScene("BattleRoyale", GlobalSceneAsset);
                AnalyticsManager.Instance.SendEvent("StartBattleRoyale");
                break;
            case GameType.SoloGame:
                LevelLoaderManager.LoadScene("SoloMode", GlobalSceneAsset);
                AnalyticsManager.Instance.SendEvent("StartSoloGame");
                break;
        }

        // Runs after the scene load call, with None when no power-up was picked.
        PlayerPowerUpController.Instance.AddPowerUp(SelectedPowerUp);
    }

    private void ChoosePowerUp(PowerUpType type)
    {
        // Picking the current power-up again does nothing, so choosing ScaleUp twice shows no
        // second ad.
        if (SelectedPowerUp == type)
            return;

        // After one finished reward video, later choices switch without another ad; nothing in
        // this class clears the flag.
        if (PowerUpAdHide)
        {
			SelectedPowerUp = type;
			return;
        }

        AdvertisementItem temp = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.StartGemePowerUp);
        if (!AdvertisementManager.Instance.IsRewardVideoAvailable(temp.AdSceneID))
            return;

        // Only a Finished result marks the ad as watched, selects the power-up and reports the
        // view; any other result keeps the previous choice.
        AdvertisementManager.Instance.Show(temp.AdSceneID, temp.ItemAdsType, (result) =>
        {
            if (result == AdsResult.Finished)
            {
                PowerUpAdHide = true;
                SelectedPowerUp = type;
                AnalyticsManager.Instance.SendEvent("StartGemePowerUpAD");
                LocalServerService.Instance.objectiveManager.PostEvent(KPIType.ViewRewardVideo, 1);
            }
        });
    }
}

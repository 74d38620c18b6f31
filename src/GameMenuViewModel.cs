/*
 * Backs the in-game HUD: gameplay code reaches it through Instance and calls its Show, Hide and
 * Update methods, which set bindable properties for counters, timers and the active overlay.
 * MenuSwitcher selects which overlay is shown, and the death, ready and alarm values restart their
 * particle effect whenever they change. Pausing freezes time and hides the UI camera until
 * Continue or the return to the main menu restores them. A banner ad opens in Start and closes
 * when the player leaves for the main menu or when the settlement menu opens.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using System.Text;
using UnityEngine;

public class GameMenuViewModel : BindableMonoBehaviour
{
    private const string BindName = "GameMenuViewModel";
    /// <summary>
    /// Pads minutes and seconds to two digits, so 2 and 5 give "02:05"; values of 100 or more print
    /// in full.
    /// </summary>
    private const string TimeFormat = "{0:00}:{1:00}";
	public GameObject uiCamera;

    private int eatCount;
    public int EatCount
    {
        get { return eatCount; }
        set { this.SetProperty(ref eatCount, value); }
    }

    private string roundTime;
    public string RoundTime
    {
        get { return roundTime; }
        set { this.SetProperty(ref roundTime, value); }
    }

    private int deathTime;
    public int DeathTime
    {
        get { return deathTime; }
        set
        {
            // The particle restarts only when the value actually changes, so repeated calls with
            // the same second leave it running; Stop before Play makes it replay from the start.
            if (SetProperty(ref deathTime, value))
            {
                deathParticle.Stop();
                deathParticle.Play();
            }
        }
    }

    private string killerName;
    public string KillerName
    {
        get { return killerName; }
        set { this.SetProperty(ref killerName, value); }
    }

    private int readyTime;
    public int ReadyTime
    {
        get { return readyTime; }
        set
        {
            if (SetProperty(ref readyTime, value))
            {
                readyParticle.Stop();
                readyParticle.Play();
            }
        }
    }

    private bool isReady;
    public bool IsReady
    {
        get { return isReady; }
        set { this.SetProperty(ref isReady, value); }
    }

    private string alarmTime;
    public string AlarmTime
    {
        get { return alarmTime; }
        set
        {
            // AlarmTime is written by both ShowCountDownMenu and ShowAlarmTimeMenu, so either one
            // restarts the alarm particle.
            if (SetProperty(ref alarmTime, value))
            {
                alarmParticle.Stop();
                alarmParticle.Play();
            }
        }
    }

    private MenuSwitch menuSwitcher;
    public MenuSwitch MenuSwitcher
    {
        get { return menuSwitcher; }
        set { this.SetProperty(ref menuSwitcher, value); }
    }

    /// <summary>
    /// Created up front, so ShowCountDownMenu can call SetTrigger without a null check.
    /// </summary>
    private AnimatorTrigger countDownTrigger = new AnimatorTrigger();
    public AnimatorTrigger CountDownTrigger
    {
        get { return countDownTrigger; }
        set { this.SetProperty(ref countDownTrigger, value); }
    }

    private bool countDownEffect;
    public bool CountDownEffect
    {
        get { return countDownEffect; }
        set { this.SetProperty(ref countDownEffect, value); }
    }

    private bool showCountDown;
    public bool ShowCountDown
    {
        get { return showCountDown; }
        set { this.SetProperty(ref showCountDown, value); }
    }

    public ICommand PauseGame { get; private set; }
    public ICommand Continue { get; private set; }
    public ICommand BackMainMenu { get; private set; }

    public ParticleSystem readyParticle;
    public ParticleSystem deathParticle;
    public ParticleSystem alarmParticle;

    private static GameMenuViewModel instance;
    /// <summary>
    /// Reused for every timer update; UpdateRoundTime clears it before formatting.
    /// </summary>
    private StringBuilder timerBuilder = new StringBuilder();
    /// <summary>
    /// Assigned in Start and used by the banner methods; CloseBanner skips the call while it is
    /// still null.
    /// </summary>
    private Dravetix.Platform.Android.WBServiceProvider wbProvider;

    /// <summary>
    /// Falls back to a scene search after OnDisable clears the cached reference, and logs when none
    /// is found.
    /// </summary>
    public static GameMenuViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameMenuViewModel)) as GameMenuViewModel;
                if (!instance)
                    Debug.Log("Can not find GameMenuViewModel instance");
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
        wbProvider = Dravetix.Platform.Android.WBServiceProvider.Instance;
        // Set through the field, so the reset raises no change notification.
        eatCount = 0;

        PauseGame = new RelayCommand(EnterPauseMenu);
        Continue = new RelayCommand(ContinueGame);
        BackMainMenu = new RelayCommand(ReturnHomeTown);

        BindingManager.Instance.AddSource(this, BindName);

        OpenBanner();
    }

    void OnDisable()
    {
        instance = null;
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    /// <summary>
    /// Hides the UI camera, freezes time, opens the pause box and shows the pause ad with a
    /// callback that ignores the result.
    /// </summary>
    private void EnterPauseMenu()
    {
		uiCamera.SetActive(false);
        // A zero time scale freezes scaled-time gameplay while the pause box is open; ContinueGame
        // and ReturnHomeTown set it back to 1.
        Time.timeScale = 0;
        MessageBoxManager.Instance.Open(ScreenPanelsContainer.PauseMessageBox
                                        , new MessageBoxManager.MessageBoxArgs());

        AdvertisementItem temp = GameDataSet.Instance.GetAdvertisementItemData (AdCategory.PauseGame);
        AdvertisementManager.Instance.Show(temp.AdSceneID, temp.ItemAdsType, (result) => { });
    }

    private void ContinueGame()
    {
        Time.timeScale = 1;
		uiCamera.SetActive(true);
        MessageBoxManager.Instance.CloseCurrentMessagebox(true);
    }

    /// <summary>
    /// Restores the time scale before loading the main menu, because this can be reached from the
    /// paused state.
    /// </summary>
    private void ReturnHomeTown()
    {
        Time.timeScale = 1;
        CloseBanner();
        SceneLoaderManager.LoadScene("MainMenu");
    }

    public void AddEatCount()
    {
        EatCount = eatCount + 1;
    }

    public void UpdateRoundTime(int minute, int second)
    {
        timerBuilder.Remove(0, timerBuilder.Length);
        timerBuilder.AppendFormat(TimeFormat, minute, second);
        RoundTime = timerBuilder.ToString();
    }

    public void ShowDeathMenu(string name)
    {
        MenuSwitcher = MenuSwitch.DeathMenu;
        // Wraps the killer's name in a red rich-text color tag ahead of the fixed text.
        KillerName = string.Format("<color=red>{0}</color>吞食了你", name);
		uiCamera.SetActive(false);
    }

    public void UpdateDeathTime(int second)
    {
        DeathTime = second;
    }

    /// <summary>
    /// Stops the particle, clears the overlay and brings back the UI camera that ShowDeathMenu hid.
    /// </summary>
    public void HideDeathMenu()
    {
        deathParticle.Stop();
        MenuSwitcher = MenuSwitch.None;
		uiCamera.SetActive(true);
    }

    public void ShowGamingMenu()
    {

    }

    public void ShowReadyMenu()
    {
        MenuSwitcher = MenuSwitch.ReadyMenu;
    }

    public void UpdateReadyTime(int second)
    {
        ReadyTime = second;
    }

    public void HideReadyMenu()
    {
        readyParticle.Stop();
        MenuSwitcher = MenuSwitch.None;
    }

    /// <summary>
    /// Returns early when the state already matches, so the property is set only on a change.
    /// </summary>
    public void CountDownEffectState(bool state = true)
    {
        if (CountDownEffect == state)
            return;

        CountDownEffect = state;
    }

    /// <summary>
    /// Last second shown by ShowCountDownMenu; it starts at 0, and HideCountDownMenu does not reset
    /// it.
    /// </summary>
    private int preCountDown;

    public void ShowCountDownMenu(int second)
    {
        if (!ShowCountDown)
        {        
            ShowCountDown = true;
        }

        // Called repeatedly with the current second, the method updates AlarmTime and fires the
        // trigger only when the second changes, so the sequence 5, 5, 4 fires twice. A first call
        // with 0 matches the initial value and fires nothing.
        if (preCountDown == second)
            return;

        preCountDown = second;
        AlarmTime = second.ToString();
        CountDownTrigger.SetTrigger();
    }

    public void HideCountDownMenu()
    {
        ShowCountDown = false;
    }

    public void ShowAlarmTimeMenu(int second)
    {
        AlarmTime = second.ToString() + "秒倒计时";
        MenuSwitcher = MenuSwitch.AlarmMenu;
    }

    public void HideAlarmTimeMenu()
    {
        alarmParticle.Stop();
        MenuSwitcher = MenuSwitch.None;
    }

    /// <summary>
    /// Normal and Solo each open their own settlement box, and other modes only switch the overlay.
    /// The banner is then closed and the level ad opened with true, which picks the level-fail
    /// category.
    /// </summary>
    public void ShowSettlementMenu()
    {
        MenuSwitcher = MenuSwitch.GameOverMenu;
        switch (LevelItemManager.Instance.LevelMode)
        {
            case LevelMode.Normal:
                MessageBoxManager.Instance.Open(ScreenPanelsContainer.GameSettlementMenu, ScreenPanelsContainer.DummyMsgBoxArgs);
                break;
            case LevelMode.Solo:
                MessageBoxManager.Instance.Open(ScreenPanelsContainer.SoloGameSettlementMenu, ScreenPanelsContainer.DummyMsgBoxArgs);
                break;
        }
        CloseBanner();
        OpenLevelAd(true);
    }

    public void ShowWinnerEffect()
    {
        MenuSwitcher = MenuSwitch.WinnerEffect;
    }
    private void OpenBanner()
    {
        AdvertisementItem temp = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
        wbProvider.OpenAds(temp.AdSceneID); 
    }
    private void CloseBanner()
    {
        if (wbProvider != null)
        {
            AdvertisementItem temp = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
            wbProvider.CloseAds(temp.AdSceneID);
        }
    }
    private void OpenBackGameAd()
    {
        Dravetix.Platform.Android.WBServiceProvider wbProvider = Dravetix.Platform.Android.WBServiceProvider.Instance;
        AdvertisementItem temp = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.BackGame);
        wbProvider.OpenAds(temp.AdSceneID);
    }
    /// <summary>
    /// Opens the ad scene of the level-fail category when isFail is true, otherwise of the
    /// level-success category.
    /// </summary>
    private void OpenLevelAd(bool isFail)
    {
        Dravetix.Platform.Android.WBServiceProvider wbProvider = Dravetix.Platform.Android.WBServiceProvider.Instance;
        AdvertisementItem temp = GameDataSet.Instance.GetAdvertisementItemData(isFail ? AdCategory.LevelFail : AdCategory.LevelSuccess);
        wbProvider.OpenAds(temp.AdSceneID);
    }

}

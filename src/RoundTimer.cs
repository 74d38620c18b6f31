/*
 * Runs a match clock once the level loader reports the scene is loaded. It first counts a ready
 * phase, then a round of oneRoundTime seconds, and pushes the whole seconds left to the game menu
 * as minutes and seconds. Near the end of the round it shows a countdown and raises alarm menus at
 * two thresholds. When time runs out it settles the round through the solo or the battle royale
 * results path; Start fixes which mode applies from the view model reference that is set. After
 * isGameOver is set, Update does nothing.
 */
using UnityEngine;

public class RoundTimer : MonoBehaviour
{
    public bool isGameOver = false;
    public float oneRoundTime;

    public float readyTime;
    public float firstAlarmTime;
    public float secondAlarmTime;
    public float countDownTime;
    public float lenghtOfAlarmTimeMenuShow;
    public Animator alarmAnimator;
    public GameObject uiCamera;
    public SoloGameViewModel soloGame;
    public BattleRoyaleViewModel royaleGame;

    /// <summary>
    /// Whole seconds left, as last stored. The round logic only continues on frames where the
    /// truncated time differs from this value, so most of Update runs about once per second.
    /// </summary>
    private int remainingTime;
    /// <summary>
    /// Counts up through the ready phase, then is reset to zero and reused to time the round.
    /// </summary>
    private float roundTimer = 0f;
    private bool isAlarmTimeShow = false;
    private LevelMode levelMode;
    public bool isStart { get; private set; }

    private void Start()
    {
        isStart = false;
        roundTimer = 0;
        isAlarmTimeShow = false;
        // Solo wins if both references are set; if neither is set, levelMode keeps the enum's
        // default value.
        if (soloGame != null)
        {
            levelMode = LevelMode.Solo;
        }
        else if (royaleGame != null)
        {
            levelMode = LevelMode.BattleRoyale;
        }
        remainingTime = (int)oneRoundTime;
        // Example: oneRoundTime 150 shows 2 minutes 30 seconds.
        GameMenuViewModel.Instance.UpdateRoundTime(remainingTime / 60, remainingTime % 60);
    }

    private void Update()
    {

        if (!GameLevelLoader.SceneLoadDone)
            return;

        if (isGameOver)
            return;

        roundTimer += Time.deltaTime;

        if (!isStart)
        {
            GameMenuViewModel.Instance.ShowReadyMenu();
            // The display is whole ready seconds minus whole elapsed seconds. With readyTime 3 and
            // 1.4 seconds elapsed it shows 2.
            GameMenuViewModel.Instance.UpdateReadyTime((int)readyTime - (int)roundTimer);
            if (roundTimer >= readyTime)
            {
                // Resetting here keeps the ready phase out of the round time. The enemy monitor is
                // turned on only in modes other than solo.
                roundTimer = 0;
                isStart = true;
                GameMenuViewModel.Instance.HideReadyMenu();
                GameMenuViewModel.Instance.IsReady = true;
                if (levelMode != LevelMode.Solo)
                    EnemyPositionMonitor.Instance.EnableMonitor = true;
                Handheld.Vibrate();
            }
            return;
        }

        // Truncation goes toward zero, so s stays 0 for the first second past oneRoundTime. It
        // becomes -1 only once roundTimer reaches oneRoundTime + 1.
        int s = (int)(oneRoundTime - roundTimer);
        if (remainingTime != s)
        {
            // remainingTime still holds the previous whole value during these menu calls and takes
            // s only afterwards. The countdown shows only for values strictly between 0 and
            // countDownTime.
            GameMenuViewModel.Instance.UpdateRoundTime(remainingTime / 60, remainingTime % 60);
            if ((remainingTime < countDownTime)&&(remainingTime>0))
            {
                GameMenuViewModel.Instance.CountDownEffectState(true);
                GameMenuViewModel.Instance.ShowCountDownMenu(remainingTime);
            }
            if (remainingTime <= 0)
                GameMenuViewModel.Instance.HideCountDownMenu();
            remainingTime = s;
        }
        else
            return;

        // Alarm window example: with firstAlarmTime 60 and lenghtOfAlarmTimeMenuShow 3, seconds
        // 60, 59 and 58 show the first alarm. The early return also skips the end-of-round check
        // on those seconds.
        if ((remainingTime <= firstAlarmTime) && (remainingTime > firstAlarmTime- lenghtOfAlarmTimeMenuShow))
        {
            isAlarmTimeShow = true;
            GameMenuViewModel.Instance.ShowAlarmTimeMenu((int)firstAlarmTime);
            alarmAnimator.SetInteger("State", 1);
            alarmAnimator.SetInteger("State", 2);
            return;
        }

        if ((remainingTime <= secondAlarmTime) && (remainingTime > secondAlarmTime - lenghtOfAlarmTimeMenuShow))
        {
            isAlarmTimeShow = true;
            GameMenuViewModel.Instance.ShowAlarmTimeMenu((int)secondAlarmTime);
            alarmAnimator.SetInteger("State", 1);
            alarmAnimator.SetInteger("State", 2);
            return;
        }

        // On the first second outside both windows, the alarm menu is hidden once; isAlarmTimeShow
        // prevents repeating this.
        if (isAlarmTimeShow)
        {
            GameMenuViewModel.Instance.HideAlarmTimeMenu();
            isAlarmTimeShow = false;
        }

        // The end is reached when remainingTime first becomes -1, which is when roundTimer is at
        // least oneRoundTime + 1. isGameOver then stops every later Update.
        if (remainingTime < 0)
        {
            GameMenuViewModel.Instance.CountDownEffectState(false);

            isGameOver = true;
            // The settlement rank is requested before either results path runs; the battle royale
            // path then reads ScoreViewModel's PlayerRank.
            ScoreViewModel.Instance.GetSettlementRank(levelMode);
            GameMenuViewModel.Instance.IsReady = false;
            uiCamera.SetActive(false);
            if (levelMode == LevelMode.Solo)
            {
                // The solo path needs soloGame to be assigned.
                soloGame.OnEnterSoloStatistic();
                GameMenuViewModel.Instance.ShowSettlementMenu();
            }
            else
            {

                EnemyPositionMonitor.Instance.EnableMonitor = false;

                // Modes other than Solo and BattleRoyale only show the settlement menu.
                if (levelMode == LevelMode.BattleRoyale)
                {
                    BattleRoyaleViewModel.Instance.OnEnterRoyaleStatistic(null, ScoreViewModel.Instance.PlayerRank);
                }
                else
                {
                    GameMenuViewModel.Instance.ShowSettlementMenu();
                }
            }
            Handheld.Vibrate();
        }
    }

}

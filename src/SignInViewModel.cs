/*
 * Builds the sign-in list from the daily reward table and the player's bag, with one
 * DailyRewardItemModel per day from 1 up to the largest day in the table. Each model carries a
 * command that asks the server to claim today's reward when the model allows it. Start fills the
 * list, subscribes to the claim reply and registers with BindingManager, and OnDestroy undoes the
 * last two. A successful reply updates the row for the player's sign-in count, fires its
 * animations, refreshes every row and sets the main menu's signed flag.
 */
using System.Collections.Generic;
using Dravetix;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using UnityEngine;

/// <summary>
/// The sign-in box: one DailyRewardItemModel a day, of which today's claims the day's reward
/// through ClaimDailyReward.
/// </summary>
public class SignInViewModel : BindableMonoBehaviour
{
    public const string BindName = "SignInViewModel";

    private ObservableList<DailyRewardItemModel> dailyRewardList;
    private int maxDays;

    private static SignInViewModel instance;

    public static SignInViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(SignInViewModel)) as SignInViewModel;
                if (!instance)
                {
                    Debug.Log("Can not find SignInViewModel instance");
                }
            }
            return instance;
        }
    }

    public ObservableList<DailyRewardItemModel> DailyRewardList
    {
        get { return dailyRewardList; }
    }

    /// <summary>
    /// Every day of the table has been claimed.
    /// </summary>
    public bool ClaimedAllReward
    {
        get { return PlayerCharacter.Instance.SignInDays >= MaxDays; }
    }

    private int MaxDays
    {
        get
        {
            // maxDays is worked out once, as the largest key of the daily reward table rather than
            // the number of keys, so keys 1 to 7 give 7. While the table is empty it stays 0 and
            // is scanned again on every read.
            if (maxDays == 0)
            {
                foreach (var day in GameDataSet.Instance.dailyRewardDictionary.Keys)
                {
                    maxDays = Mathf.Max(maxDays, day);
                }
            }
            return maxDays;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        dailyRewardList = new ObservableList<DailyRewardItemModel>();
        // Days start at 1, so day d sits at index d - 1 of the list, and OnReplyClaimDailyReward
        // relies on that index.
        for (int day = 1; day <= MaxDays; day++)
        {
            DailyRewardItem message;
            // For a day the bag has no entry for, TryGetValue leaves message null, and the model
            // is built with null.
            BagManager.Instance.DailyRewardDictionary.TryGetValue(day, out message);
            var model = new DailyRewardItemModel(GameDataSet.Instance.GetDailyRewardData(day), message, day);
            // Every row's command sends the same claim with no day argument, and the model's
            // CanSignIn decides which row may send it.
            model.SignCommand = new RelayCommand(() => ClientService.Instance.ServerService.ClaimDailyReward(), () => model.CanSignIn);
            dailyRewardList.Add(model);
        }

        ClientService.Instance.ReplyClaimDailyRewardEvent += OnReplyClaimDailyReward;
        BindingManager.Instance.AddSource(this, BindName);
    }

    void OnDisable()
    {
        instance = null;
    }

    void OnDestroy()
    {
        ClientService.Instance.ReplyClaimDailyRewardEvent -= OnReplyClaimDailyReward;
        BindingManager.Instance.RemoveSource(this);
    }

    /// <summary>
    /// Whether today's reward can still be claimed.
    /// </summary>
    public bool SignIn()
    {
        // Gives true when the last sign-in fell on a different day from now and days remain in the
        // table. With SignInDays at 7 of 7 it gives false whatever the date.
        return !TimeUtility.IsSameDay(PlayerCharacter.Instance.LastSignInTime, TimeUtility.Now()) && !ClaimedAllReward;
    }

    /// <summary>
    /// The claimed gold has landed: the box closes.
    /// </summary>
    public void GoldFlyDownAction()
    {
        MessageBoxManager.Instance.CloseCurrentMessagebox(true);
    }

    private void OnReplyClaimDailyReward(DailyRewardResult result, RewardReplyMessage message)
    {
        if (result != DailyRewardResult.Success)
        {
            return;
        }

        // Takes the row at index SignInDays - 1, so with SignInDays at 3 the row for day 3 is
        // marked as the day just claimed.
        var model = dailyRewardList[PlayerCharacter.Instance.SignInDays - 1];
        model.SetMessage(BagManager.Instance.DailyRewardDictionary[model.Day]);
        model.SignInTrigger.SetTrigger();
        if (model.RewardType == DailyRewardType.Currency)
        {
            model.GoldFlyTrigger.Invoke(true);
        }

        foreach (var item in dailyRewardList)
        {
            item.NotifyModelPropertiesChanged();
        }

        // HaveSigned is the negation of SignIn, so it becomes true once today is claimed or once
        // every day is claimed.
        MainMenuViewModel.Instance.HaveSigned = !SignIn();
    }
}

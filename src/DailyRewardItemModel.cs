/*
 * Holds one daily sign-in reward for binding. The fixed fields come from DailyRewardData, and the
 * claim state comes from a DailyRewardItem that SetMessage fills at most once. IsCurrentSign
 * compares this item's Day with the player's sign-in count, counting today when the player has not
 * signed in yet today. CanSignIn also requires that the reward is still unclaimed. Setting
 * GoldFlyDown to true calls SignInViewModel.Instance.GoldFlyDownAction.
 */
using System;
using UnityEngine;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;

/// <summary>
/// 单个每日礼包数据model
/// </summary>
public class DailyRewardItemModel : BindableObject
{
	private DailyRewardData nestData;
	private DailyRewardItem nestMessage;
    private bool goldFlyDown;
	private int day;
	private AnimatorTrigger signInTrigger = new AnimatorTrigger();
    private BooleanEvent goldFlyTrigger= new BooleanEvent();

	public DailyRewardItemModel (DailyRewardData data)
	{
		nestData = data;
	}

    public DailyRewardItemModel(DailyRewardData data, DailyRewardItem message, int day)
	{
		nestData = data;
		nestMessage = message;
		this.Day = day;
	}

    public BooleanEvent GoldFlyTrigger
    {
        get
        {
            return goldFlyTrigger;
        }
        set
        {
            SetProperty(ref goldFlyTrigger, value, "GoldFlyTrigger");
        }
    }

    public bool GoldFlyDown
    {
        get
        {
            return goldFlyDown;
        }
        set
        {
            // The action runs only when SetProperty reports a change and the new value is true, so
            // setting true twice in a row fires it once.
            if (SetProperty(ref goldFlyDown, value, "GoldFlyDown"))
            {
                if (value)
                {
                    SignInViewModel.Instance.GoldFlyDownAction();
                }
            }
        }
    }

	public DailyRewardData NestData {
		get {
			return nestData;
		}
	}
	
	public DailyRewardType RewardType {
		get {
			return nestData.Type;
		}
	}

	public AnimatorTrigger SignInTrigger {
		get {
			return signInTrigger;
		}
		set {
			SetProperty (ref signInTrigger, value, "SignInTrigger");
		}
	}

	public int Day {
		get {
			return day;
		}
		set {
			SetProperty (ref day, value, "Day");
		}
	}

	public string Title {
		get {
			return nestData.Title;
		}
	}
	
	public string Description {
		get {
			return nestData.Description;
		}
	}

	public DailyRewardState DailyRewardState {
		get {
			if (nestMessage != null) {
				return nestMessage.State;
			}
			// Without message data, the reward reads as None, which CanSignIn treats as unclaimed.
			return DailyRewardState.None;
		}
	}
	
	public bool CanSignIn {
		get {
			return IsCurrentSign && DailyRewardState == DailyRewardState.None;
		}
	}
	
	public bool IsCurrentSign {
		get {
			//今日的sigin数据在UpdateDataUserStates中并没有发生改变,需要在这里手动+1
			int signInDays = PlayerCharacter.Instance.SignInDays;
			DateTime nowTime = Dravetix.TimeUtility.Now();
			// Example: SignInDays 3 with the last sign-in yesterday gives 4, so the day-4 reward
			// is current; once today's sign-in is recorded, the stored count is used as it is.
			if (!Dravetix.TimeUtility.IsSameDay (PlayerCharacter.Instance.LastSignInTime, nowTime)) {
				signInDays++;
			}
			return signInDays == day;
		}
	}

	#region Binding Field
	public ICommand SignCommand {
		get;
		set;
	}
	#endregion

	#region Public Method
	public void NotifyModelPropertiesChanged ()
	{
		NotifyAllPropertiesChanged ();
	}
	
	public void SetMessage (DailyRewardItem message)
	{
		// Any later message is ignored, so the first DailyRewardItem stays bound for the model's
		// lifetime.
		if (nestMessage != null) { //不允许再次赋值
			return;
		}
		nestMessage = message;
		NotifyAllPropertiesChanged ();
	}
	#endregion

}

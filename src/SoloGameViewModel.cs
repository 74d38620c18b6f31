/*
 * Drives the solo results screen through data binding. It builds reward milestones from the solo
 * reward data and tracks the player's progress. When the round ends, it picks the highest
 * milestone reached, animates the progress bar up to it and sends the settlement. Setting the
 * Progress property marks milestones as Reached or Next, while UpdateProgress before
 * initialization writes the field directly without marking. A rewarded ad can send a second
 * settlement for the same milestone, guarded by DoubleRewardClaim. Start sets up the commands, the
 * settlement reply handler, the data and the binding source; OnDestroy removes the handler and the
 * source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;

public class SoloGameViewModel : BindableMonoBehaviour
{
    
    /// <summary>
    /// Seconds the progress bar takes to fill from zero to its final value.
    /// </summary>
    public float progressDuration = 1;

    private float progressTimer = 0;
    /// <summary>
    /// Set one frame after Start. Until then, UpdateProgress bypasses the Progress setter.
    /// </summary>
    private bool initialized = false;
    private float progress;
    private ObservableList<SoloRewardItemModel> rewardList;
    private BooleanEvent flyTrigger = new BooleanEvent();
    private bool doubleRewardClaim;
    /// <summary>
    /// ItemID of the highest milestone reached. OnEnterSoloStatistic picks it, and every settlement
    /// request sends it.
    /// </summary>
    private int progressID;
    private long gold;

    public long Gold
    {
        get { return gold; }
        set
        {
            SetProperty(ref gold, value, "Gold");
        }
    }
    public ObservableList<SoloRewardItemModel> RewardList
    {
        get
        {
            return rewardList;
        }
        set
        {
            SetProperty(ref rewardList, value, "RewardList");
        }
    }

    public float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            // Marking pass: each milestone at or below progress becomes Reached, and the first one
            // above progress becomes Next. This relies on RewardList being in ascending
            // ProgressValue order. Items further up keep their state, and no item goes back from
            // Reached. Example: milestones 0.2, 0.5 and 0.8 with progress 0.6 give Reached,
            // Reached, Next.
            if (SetProperty(ref progress, value, "Progress"))
            {
                SoloRewardItemModel lastItem = null;
                foreach (var item in RewardList)
                {
                    if (progress >= item.ProgressValue && item.RewardType != SoloRewardItemModel.SoloRewardType.Reached)
                    {
                        item.RewardType = SoloRewardItemModel.SoloRewardType.Reached;
                    }
                    if (item.ProgressValue > progress)
                    {
                        if (lastItem == null || progress >= lastItem.ProgressValue)
                        {
                            if (item.RewardType != SoloRewardItemModel.SoloRewardType.Next)
                            {
                                item.RewardType = SoloRewardItemModel.SoloRewardType.Next;
                            }
                        }
                    }
                    lastItem = item;
                }
            }
        }
    }

    public BooleanEvent FlyTrigger
    {
        get { return flyTrigger; }
        set
        {
            SetProperty(ref flyTrigger, value, "FlyTrigger");
        }
    }

    public bool DoubleRewardClaim
    {
        get { return doubleRewardClaim; }
        set
        {
            SetProperty(ref doubleRewardClaim, value, "DoubleRewardClaim");
        }
    }

    public ICommand DoubleReward
    {
        get; private set;
    }

    public ICommand ExitGame
    {
        get; private set;
    }

    IEnumerator Start()
    {

        DoubleReward = new RelayCommand(DoubleRewardAction);
        ExitGame = new RelayCommand(()=> 
        {
            SceneLoaderManager.LoadScene("MainMenu");
        });

        
        // The handler only refreshes Gold from the player character.
        ClientService.Instance.ReplySoloGameOverSettlementEvent += Instance_ReplySoloGameOverSettlementEvent;
        LoadData();
        BindingManager.Instance.AddSource(this,"SoloGameViewModel");
        // Waits one frame before marking the view model as initialized.
        yield return null;
        initialized = true;
    }

    private void OnDestroy()
    {
        ClientService.Instance.ReplySoloGameOverSettlementEvent -= Instance_ReplySoloGameOverSettlementEvent;
        BindingManager.Instance.RemoveSource(this);
    }

    void LoadData()
    {
        // Assigned to the field, so no RewardList change is raised. Start registers the binding
        // source after this.
        rewardList = new ObservableList<SoloRewardItemModel>();
        List<SoloRewardData> dataList = GameDataSet.Instance.soloRewardDataList;
        foreach (var data in dataList)
        {
            var itemModel = new SoloRewardItemModel();
            itemModel.CurrencyCount = data.CurrencyReward;
            itemModel.ExpCount = data.ExperienceReward;
            itemModel.itemID = data.ItemID;
            itemModel.ProgressValue = data.Progress;
            itemModel.RewardType = SoloRewardItemModel.SoloRewardType.NotReach;
            rewardList.Add(itemModel);
        }
        // The first milestone starts as Next. An empty soloRewardDataList makes this index throw.
        rewardList[0].RewardType = SoloRewardItemModel.SoloRewardType.Next;
    }

    void DoubleRewardAction()
    {
        // The command does nothing once the reward is claimed, or once OnEnterSoloStatistic has
        // marked it unavailable.
        if (doubleRewardClaim)
            return;

        // The Revive ad entry's ad ID and type are reused for the double-reward video.
        var itemInfo = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.Revive);

        AdvertisementManager.Instance.Show(itemInfo.AdSceneID, itemInfo.ItemAdsType, (AdsResult result) =>
        {

            // Only the Finished result grants the reward. Any other result leaves
            // DoubleRewardClaim unchanged, so the command can be tried again.
            if (result == AdsResult.Finished)
            {
                AnalyticsManager.Instance.SendEvent("DoubleRewardAD");
                LocalServerService.Instance.objectiveManager.PostEvent(KPIType.ViewRewardVideo, 1);
                ConfirmDoubleReward();
                DoubleRewardClaim = true;
            }
        });

    }

    void ConfirmDoubleReward()
    {
        FlyTrigger.Invoke(true);
        // Sends the settlement for the same progressID again. Gold is read right away, and the
        // reply handler refreshes it once more when the reply arrives.
        ClientService.Instance.ServerService.SoloGameOverSettlement(progressID);
        Gold = PlayerCharacter.Instance.Gold;
    }

    IEnumerator DoProgressAnimation()
    {
        progressTimer = 0;
        // Records the target, clears the field directly, then steps through the Progress setter so
        // milestones change state as the bar passes them.
        float maxProgress = progress;
        progress = 0;
        while (true)
        {
            progressTimer += Time.deltaTime;
            // Example: with duration 1 and maxProgress 0.6, Progress is 0.3 after 0.5 seconds.
            Progress = Mathf.Lerp(0, maxProgress, progressTimer / progressDuration);
            if (progressTimer > progressDuration)
            {
                // Ends on the exact target value, whatever fraction the last step reached.
                Progress = maxProgress;
                break;
            }
            yield return null;
        }
        Gold = PlayerCharacter.Instance.Gold;
        // Fires the fly effect only on the milestone picked as progressID.
        foreach (var item in rewardList)
        {
            if (item.itemID == progressID)
            {
                item.FlyTrigger.Invoke(true);
                break;
            }
        }
    }

    private void Instance_ReplySoloGameOverSettlementEvent(SettlementResult arg1, int arg2)
    {
        Gold = PlayerCharacter.Instance.Gold;
    }

    public void OnEnterSoloStatistic()
    {
        var itemInfo = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.Revive);

        // Below 10% progress the double reward is marked as already claimed, which turns the ad
        // command off. Otherwise it is open only if a reward video is available.
        if (Progress < .1f)
        {
            DoubleRewardClaim = true;
        }
        else
        {
            DoubleRewardClaim = !AdvertisementManager.Instance.IsRewardVideoAvailable(itemInfo.AdSceneID);
        }

        // Walks the data in order and keeps the last ItemID whose Progress is at or below the
        // player's, stopping at the first one above. Example: thresholds 0.2, 0.5 and 0.8 with
        // progress 0.6 pick the 0.5 item. Below 0.2, progressID keeps its earlier value, which is
        // 0 on a new instance.
        foreach (var item in GameDataSet.Instance.soloRewardDataList)
        {
            if (progress < item.Progress)
            {
                break;
            }
            progressID = item.ItemID;
        }

        // These locals hide the gold field and hold only the selected milestone's rewards.
        int exp = 0;
        int gold = 0;
        foreach (var item in rewardList)
        {
            if (item.itemID == progressID)
            {
                item.IsSelected = true;
                exp = item.ExpCount;
                gold = item.CurrencyCount;
            }
            else
            {
                item.IsSelected = false;
            }
        }

        // The bar animation and the first settlement start together. RewardGetter receives rank 1
        // with the selected exp and gold.
        StartCoroutine(DoProgressAnimation());
        ClientService.Instance.ServerService.SoloGameOverSettlement(progressID);
        RewardGetter.Instance.SetRankRewardInfo(1, exp, gold);
    }

    public void UpdateProgress(float progress)
    {
        // Truncates to whole percent: 0.678 becomes 67 and then about 0.67. The parameter hides
        // the field, so the field is reached through this.progress.
        int newProgress = (int)(progress * 100f);
        progress = newProgress * .01f;
        if (!initialized)
        {
            this.progress = progress;
        }
        else
        {
            Progress = progress;
        }
    }


}

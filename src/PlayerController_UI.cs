using UnityEngine;
using System.Collections.Generic;
using Dravetix.DataBinding;
using Dravetix.ColorRoad;

public partial class PlayerController
{
    private void OnTriggerStay(Collider other)
    {
        if (!(other.CompareTag("Player")) && !(other.CompareTag("Enemy")))
        {
            return;
        }

        PlayerController player = other.GetComponent<PlayerController>();

        //**for tutioral  当前最高为3级， 当玩家等级低于3 时， 玩家可以吞食所有NPC**//
        int targetLevel = currentLevel;
        if (isPlayer)
        {
            targetLevel = Mathf.Max(currentLevel, 3);
        }
        if (player.GetItemLevel() >= targetLevel)
        {
            return;
        }

        float newSize = this.holeSize - player.HoleSize;
        float distance = (player.TargetPosition - transform.position).sqrMagnitude;
        if (distance > newSize * newSize)
        {
            return;
        }

        int expValue = player.GetRewardExp();
        ExpUp(expValue);
        player.ItemDie();

        if (player.isPlayer)
        {
            Dictionary<string, int> dict = player.eatTargets;
            string key = "BeEaten";
            if (dict.ContainsKey(key))
            {
                dict[key]++;
            }
            else
            {
                dict.Add(key, 1);
            }

            if (levelMode == LevelMode.Solo)
            {
                GameMenuViewModel.Instance.ShowDeathMenu(playerName);
            }
            else if (levelMode == LevelMode.BattleRoyale)
            {
                player.uiCamera.SetActive(false);
                GameMenuViewModel.Instance.IsReady = false;
                roundTimer.isGameOver = true;
                BattleRoyaleViewModel.Instance.OnEnterRoyaleStatistic(string.Format(@"被<color=red>{0}</color>吞食ToT!", playerName), 0);
            }
#if UNITY_ANDROID || UNITY_IPHONE
            Handheld.Vibrate();
#endif
        }
        //如果没有到达最后一个敌人击败， 列表中准备头像
        if (levelMode != LevelMode.Solo)
        {
            if (levelMode == LevelMode.BattleRoyale && LevelItemManager.Instance.holesContainer.Count == 1)
            {
                uiCamera.SetActive(false);
                GameMenuViewModel.Instance.IsReady = false;
                roundTimer.isGameOver = true;
                BattleRoyaleViewModel.Instance.OnEnterRoyaleStatistic(BattleRoyaleViewModel.GetRandomTopHint());
            }
            else
            {
                BattleRoyaleViewModel.Instance.ShowKillHeadInfo(headIcon, player.headIcon, isFlagHead, player.isFlagHead, this is Tornado, player is Tornado);
            }
        }

        if (!isPlayer)
        {
            return;
        }
        //吞食， 当前黑洞显示 "吞食" 动画
        FollowBlackHoleMenuViewModel.Instance.SetScoreText(expValue.ToString());
        UpdateCurrentComboNumber();
        string comboKillInfo = string.Format(ComboKill[comboNumber - 1], expValue.ToString());
        FollowBlackHoleMenuViewModel.Instance.ShowScoreTextInfo(comboKillInfo);
        isScoreTextShow = true;
        ScoreViewModel.Instance.UpdateBalckHoleInfo(playerName, expValue, currentLevel);
        GameMenuViewModel.Instance.AddEatCount();
        GameAudioManager.Instance.PlaySingleAudio("MonsterBorn1");
#if UNITY_ANDROID || UNITY_IPHONE
        Handheld.Vibrate();
#endif

        //Statistics//
        string key2 = ((player as Tornado) != null) ? "EatTornado" : "EatAI";
        if (eatTargets.ContainsKey(key2))
        {
            eatTargets[key2]++;
        }
        else
        {
            eatTargets.Add(key2, 1);
        }
    }

    private void FinishEatCallBack(GameObject obj)
    {
        if (obj == null)
            return;

        if (!Tag.CheckTag(obj, targetTags))
            return;

        if (scoreAnimator)
            scoreAnimator.SetInteger("ScoreUp", 1);
        animationIsPlaying = true;

        if (obj.CompareTag("Item"))
        {
            IItemsDataInfo item = obj.GetComponentInParent<IItemsDataInfo>();
            if (item == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
                return;
            }
            if (item.GetItemLevel() > currentLevel)
            {
                return;
            }

            if (isPlayer)
            {
                GameAudioManager.Instance.PlaySingleAudio("MonsterBorn1");
            }

            int expValue = item.GetRewardExp();
            ExpUp(expValue);

            if (isPlayer)
            {
                FollowBlackHoleMenuViewModel.Instance.SetScoreText(expValue.ToString());
            }
            ScoreViewModel.Instance.UpdateBalckHoleInfo(playerName, expValue, currentLevel);
            item.Kill();

            //statistic
            if (isPlayer)
            {
                string key = "Item_" + expValue;
                if (eatTargets.ContainsKey(key))
                {
                    eatTargets[key]++;
                }
                else
                {
                    eatTargets.Add(key, 1);
                }
            }
        }
    }

    private void targetSensor_TriggerStay(Collider obj)
    {
        if (roundTimer.isGameOver == true || roundTimer.isStart == false)
            return;

        if (isDead == true)
            return;

        if (obj.CompareTag("Item"))
        {
            if (obj.gameObject.layer != targetLayer)
            {
                ItemInfo item = obj.GetComponentInParent<ItemInfo>();
                if (item == null)
                {
                    Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
                    return;
                }

                if (item.adsorbedItem == null || !item.adsorbedItem.DoAdsorbe(this,FinishEatCallBack))
                    return;

                obj.gameObject.layer = targetLayer;
            }
        }
    }

    private void targetSensor_TriggerEnter(Collider obj)
    {
        if (roundTimer.isGameOver == true || roundTimer.isStart == false)
            return;

        if (isDead == true)
            return;

        if (!Tag.CheckTag(obj, targetTags))
            return;

        if (obj.CompareTag("Item"))
        {
            ItemInfo item = obj.GetComponentInParent<ItemInfo>();
            if (item == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
                return;
            }

            if(isPlayer && !item.unlocked)
            {
                ToastViewModel.Instance.ShowText("解锁后才能吞食", true);
            }
            if (item.adsorbedItem == null || !item.adsorbedItem.DoAdsorbe(this,FinishEatCallBack))
                return;

            obj.gameObject.layer = targetLayer;
        }
    }

    private void targetSensor_TriggerExit(Collider obj)
    {
    }

    private void UpdateCurrentComboNumber()
    {
        if(Time.time - lastComboTime > ComboTime)
        {
            comboNumber = 1;
        }
        else
        {
            comboNumber++;
        }
        comboNumber = comboNumber > MaxComboNumber ? MaxComboNumber : comboNumber;
        lastComboTime = Time.time;
    }
}

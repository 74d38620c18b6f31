/*
 * Holds one advertisement entry's settings: which ad to show and of what type, an optional
 * cooldown and daily use limit, the rewards it grants and a description.
 */
using System;
using System.Collections.Generic;
using Dravetix.ExcelSerializer;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// 广告数据
    /// </summary>
    public class AdvertisementItem
    {
        public string ItemID; //ID
        public AdCategory Category;//分类

        [DisplayName("广告类型")]
        public AdsType ItemAdsType;

        /// <summary>
        /// SoloGameViewModel passes this value to AdvertisementManager as the ad to show and to
        /// check for availability.
        /// </summary>
        [DisplayName("广告ID")]
        public string AdSceneID;
        public string ItemIcon;//图标
        [DisplayName("是否启用倒计时")]
        public bool EnableCountdown;//时候使用倒计时
        [DisplayName("CD时间")]
        public TimeSpan CountDown;//CD时间

        [DisplayName("是否启用每日次数限制")]
        public bool EnableDailyCount;//是否启用每天可用次数
        [DisplayName("每天可用次数")]
        public int DailyCount;//每天使用次数
        [DisplayName("奖励物品")]
        public List<Reward> RewardItems;
        [DisplayName("描述")]
        public string Description;
    }
}

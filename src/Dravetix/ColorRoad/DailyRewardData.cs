/*
 * A data record for one daily reward entry: its ID, a list of ints, a type, a title, a description
 * and the rewards it grants.
 */
using System;
using System.Collections.Generic;
using Dravetix.ExcelSerializer;

namespace Dravetix.ColorRoad
{
    public class DailyRewardData
    {

        public string ID;

        public List<int> Container;

        public DailyRewardType Type;//补领还是登录领

        public string Title;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }
}

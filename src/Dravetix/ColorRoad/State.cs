/*
 * Daily reward state backed by a StateMessageEx, which GetMessageBuffer serializes into an
 * outgoing network buffer. DailyRewardItems maps to the message with slot index 0.
 */
using System.Collections.Generic;
using Lidgren.Network;

namespace Dravetix.ColorRoad
{
    public class State : MarkableObject
    {
        StateMessageEx message;
        
        public State()
        {
            message = new StateMessageEx();
        }
        
        /// <summary>
        /// Plain auto-properties held on this object rather than on the message, so
        /// GetMessageBuffer does not write them and setting them bypasses SetProperty.
        /// </summary>
        public int TutorialState { get; set; }
        public uint TutorialFlag { get; set; }
        
        public NetBuffer GetMessageBuffer ()
        {
            var outMsg = NetworkCore.Instance.Client.CreateMessage();
            message.Serialize(outMsg);
            return outMsg;
        }
        
        /// <summary>
        /// Adds a day only when it is absent; an existing day keeps its stored state, so a second
        /// call with a different state changes nothing.
        /// </summary>
        public void AddDailyRewardItem(int day, DailyRewardState state)
        {
            DailyRewardItem dailyReward;
            if(!DailyRewardItems.TryGetValue(day, out dailyReward))
            {
                dailyReward = new DailyRewardItem{Day = day, State = state};
                DailyRewardItems.Add(day, dailyReward);
            }
        }
        
        public void Reset()
        {
               
        }

        public Dictionary<int, DailyRewardItem> DailyRewardItems
        {
            get => message.DailyRewardItems; 
            set => SetProperty (message.DailyRewardItems, value, x => message.DailyRewardItems = x, 0);
        }
    }
}

/*
 * Server-side message classes that write inventory and state as deltas. Each public dictionary
 * holds the current contents and each underscore dictionary holds a snapshot, and
 * WriteMessageDictionaryDelta gets both.
 */
using System.Collections.Generic;
using Lidgren.Network;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Server side of InventoryMessage: plain dictionaries, each with a snapshot of what was last
    /// sent, written in the order InventoryMessage reads them.
    /// </summary>
    public class InventoryMessageEx : IMessage
    {
        /// <summary>
        /// The snapshots are handed only to the Write calls; the properties can be replaced through
        /// their setters without touching them.
        /// </summary>
        private Dictionary<string, UnlockItem> _unlockItems = new Dictionary<string, UnlockItem>();
        private Dictionary<int, MissionItem> _missionItems = new Dictionary<int, MissionItem>();
        private Dictionary<string, TermlyItem> _termlyItems = new Dictionary<string, TermlyItem>();

        public Dictionary<string, UnlockItem> UnlockItems { get; set; } = new Dictionary<string, UnlockItem>();
        public Dictionary<int, MissionItem> MissionItems { get; set; } = new Dictionary<int, MissionItem>();
        public Dictionary<string, TermlyItem> TermlyItems { get; set; } = new Dictionary<string, TermlyItem>();

        public void Serialize(NetBuffer buffer)
        {
            // The three writes must stay in the same order as the reads below, or each dictionary
            // is read from another's bytes.
            buffer.WriteMessageDictionaryDelta(UnlockItems, _unlockItems);
            buffer.WriteMessageDictionaryDelta(MissionItems, _missionItems);
            buffer.WriteMessageDictionaryDelta(TermlyItems, _termlyItems);
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Reads go into the public dictionaries, not the snapshots.
            buffer.ReadMessageDictionaryDelta(UnlockItems);
            buffer.ReadMessageDictionaryDelta(MissionItems);
            buffer.ReadMessageDictionaryDelta(TermlyItems);
        }
    }

    /// <summary>
    /// Server side of StateMessage.
    /// </summary>
    public class StateMessageEx
    {
        /// <summary>
        /// StateMessageEx does not implement IMessage and has only a Serialize method.
        /// </summary>
        private Dictionary<int, DailyRewardItem> _dailyRewardItems = new Dictionary<int, DailyRewardItem>();

        public Dictionary<int, DailyRewardItem> DailyRewardItems { get; set; } = new Dictionary<int, DailyRewardItem>();

        public void Serialize(NetBuffer buffer)
        {
            buffer.WriteMessageDictionaryDelta(DailyRewardItems, _dailyRewardItems);
        }
    }
}

/*
 * Checks the delta encoding of the network messages over Lidgren buffers. A message writes only
 * what changed since its last Serialize, and reading it applies just those fields over what the
 * receiver already holds. NewBuffer creates a NetClient only to get a writable outgoing message.
 */
using System;
using System.Collections.Generic;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Lidgren.Network;
using Xunit;

namespace Tests
{
    public class MessageTests
    {
        static NetBuffer NewBuffer()
        {
            return new NetClient().CreateMessage();
        }

        [Fact]
        public void PlayerMessageSendsOnlyChangedFieldsAndEachChangeOnce()
        {
            var server = new PlayerMessage();
            server.Username = "小明";
            server.Gold = 10;
            server.LastSignInTime = new DateTime(2026, 1, 2);
            server.VirtualHeadIcons = new VirtualHeadData { headIconsIndex = new List<int> { 3, 4 } };
            var buffer = NewBuffer();
            server.Serialize(buffer);

            var client = new PlayerMessage();
            // Level is never set on the sending side, so it is not written and the client's 7
            // stays.
            client.Level = 7;
            client.Deserialize(buffer);
            Assert.Equal("小明", client.Username);
            Assert.Equal(10, client.Gold);
            Assert.Equal(new DateTime(2026, 1, 2), client.LastSignInTime);
            Assert.Equal(new List<int> { 3, 4 }, client.VirtualHeadIcons.headIconsIndex);
            Assert.Equal(7, client.Level);

            // Nothing changed since the first Serialize, so the second buffer carries no fields
            // and the client's local rename survives.
            var second = NewBuffer();
            server.Serialize(second);
            client.Username = "阿强";
            client.Deserialize(second);
            Assert.Equal("阿强", client.Username);
        }

        [Fact]
        public void DictionaryDeltaSendsNewChangedAndRemovedEntriesAsAdditions()
        {
            var server = new InventoryMessageEx();
            // Both entries are new on the first send, so they arrive as Add events in insertion
            // order.
            server.UnlockItems.Add("A", new UnlockItem { ItemID = "A", UnlockRemainTimes = 3 });
            server.UnlockItems.Add("B", new UnlockItem { ItemID = "B", IsUnlock = true });
            var client = new InventoryMessage();
            var added = new List<string>();
            client.UnlockItems.CollectionChanged += (sender, args) =>
            {
                if (args.Action == NotifyCollectionChangedAction.Add)
                    foreach (KeyValuePair<string, UnlockItem> pair in args.NewItems) added.Add(pair.Key);
            };
            var buffer = NewBuffer();
            server.Serialize(buffer);
            client.Deserialize(buffer);
            Assert.Equal(new[] { "A", "B" }, added);

            added.Clear();
            // The changed entry arrives again as an Add with its new count, while B is removed on
            // the client without any Add.
            server.UnlockItems["A"].UnlockRemainTimes = 2;
            server.UnlockItems.Remove("B");
            buffer = NewBuffer();
            server.Serialize(buffer);
            client.Deserialize(buffer);
            Assert.Equal(new[] { "A" }, added);
            Assert.Equal(2, client.UnlockItems["A"].UnlockRemainTimes);
            Assert.False(client.UnlockItems.ContainsKey("B"));

            // With no change in between, a third send adds nothing.
            added.Clear();
            buffer = NewBuffer();
            server.Serialize(buffer);
            client.Deserialize(buffer);
            Assert.Empty(added);
        }
    }
}

/*
 * Wraps an InventoryMessageEx and exposes its unlock, mission and termly dictionaries as
 * properties. The setters pass through MarkableObject.SetProperty with a slot index, while the
 * getters hand out the message's own dictionaries. AddUnlockItem counts down repeated unlocks of
 * an item, and GetMessageBuffer and Deserialize move the message to and from a network buffer.
 */
using Lidgren.Network;
using System.Collections.Generic;


namespace Dravetix.ColorRoad
{
    public class Inventory : MarkableObject
    {
	    InventoryMessageEx message;
	    private static readonly ILogger logger = new UnityLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

	    public Inventory()
	    {
		    this.message = new InventoryMessageEx(); 
	    }
	    public int CurrentCellCount()
	    {
		    return 0;
		    
	    }
	    /// <summary>
	    /// Each call spends one unlock, and the item unlocks when UnlockRemainTimes reaches zero.
	    /// unlockCount is used only when the item is first seen: with 3, successive calls leave 2,
	    /// then 1, then 0, and the third call sets IsUnlock and IsNew. An already unlocked item is
	    /// returned unchanged.
	    /// </summary>
	    public UnlockItem AddUnlockItem(string itemID, int unlockCount)
	    {
		    if (UnlockItems.ContainsKey(itemID))
		    {
			    UnlockItem item = UnlockItems[itemID];
			    if (item.IsUnlock)
				    return item;
			    item.UnlockRemainTimes--;
			    if (item.UnlockRemainTimes == 0)
			    {
				    item.IsUnlock = true;
				    item.IsNew = true;
			    }

			    return item;
		    }
		    else
		    {
			    UnlockItem item = new UnlockItem
			    {
				    ItemID = itemID,
				    UnlockRemainTimes = unlockCount,
				    IsUnlock = false,
			    };
			    item.UnlockRemainTimes--;
			    if (item.UnlockRemainTimes == 0)
			    {
				    item.IsUnlock = true;
				    item.IsNew = true;
			    }
			    // The item goes straight into the message's dictionary through the getter, not
			    // through SetProperty.
			    UnlockItems.Add(itemID, item);
			    return item;
		    }			
	    }
        
        public NetBuffer GetMessageBuffer()
        {
            // Creates an outgoing message from the network client and writes the wrapped message's
            // current fields into it.
            var outMsg = NetworkCore.Instance.Client.CreateMessage();
            message.Serialize(outMsg);
            return outMsg;
        }
        
        public void Deserialize(NetBuffer buffer)
        {
	        // Overwrites the wrapped message's fields with what the buffer holds.
	        message.Deserialize(buffer);
        }

        public void Clear()
        {
	        
        }

        public Dictionary<string, UnlockItem> UnlockItems
        {
	        get => message.UnlockItems;
	        // The last argument is the slot index: 0 for unlocks, 1 for missions and 2 for termly
	        // items.
	        set => SetProperty(message.UnlockItems, value, x => message.UnlockItems = x, 0);
        }

        public Dictionary<int, MissionItem> MissionItems
        {
	        get => message.MissionItems;
	        set => SetProperty(message.MissionItems, value, x => message.MissionItems = x, 1);
        }

        public Dictionary<string, TermlyItem> TermlyItems
        {
	        get => message.TermlyItems;
	        set => SetProperty(message.TermlyItems, value, x => message.TermlyItems = x, 2);
        }
    }
}

/*
 * Item counts for each object, keyed by item ID; the dictionary is built in Start, so no method
 * may run before Start. Collecting adds to a count or creates an entry, and consuming subtracts.
 * The check treats a count of zero or less as absent.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravetix.ColorRoad;

public class PlayerInventory : MonoBehaviour {

    public class InventoryItem{
        public string itemID;
        public ItemType itemType;
        public int number;
    }

    private Dictionary<string , InventoryItem> inventory;

	// Use this for initialization
	void Start ()
	{
        inventory = new Dictionary<string, InventoryItem>();
	}

    public void CollectNewItem(string id , ItemType type , int count)
    {
        if(inventory.ContainsKey(id))
        {
            // Adds to the existing entry; once an ID exists, the type passed in is ignored.
            inventory[id].number += count;
        }
        else
        {
            InventoryItem newInventoryItem = new InventoryItem()
            {
                itemID = id,
                itemType = type,
                number = count
            };

            inventory.Add(id , newInventoryItem);
        }
    }

    public bool CheckContainsItem(string itemID)
    {
        //先检查ID存不存在
        if(!inventory.ContainsKey(itemID))          return false;

        //再检查是否有足够库存
        if(inventory[itemID].number <= 0)           return false;
        
        return true;
    }

    public void ConsumeItem(string itemID , int count)
    {
        //道具不存在就跳过
        if (!inventory.ContainsKey(itemID)) return;

        // There is no lower bound: consuming 5 from 3 leaves -2, which CheckContainsItem reports
        // as absent.
        inventory[itemID].number -= count;
    }
}

/*
 * Scene singleton owning a map from colliders to their item data, created empty in Awake. Instance
 * searches the scene when the field is unset and logs a message when there is none.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemsDataInfoGetter : MonoBehaviour {

    public Dictionary<Collider, IItemsDataInfo> itemsDataInfoDictionary;

    private static ItemsDataInfoGetter instance;

    public static ItemsDataInfoGetter Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ItemsDataInfoGetter)) as ItemsDataInfoGetter;
                if (!instance)
                {
                    Debug.Log("Can not find ItemsDataInfoGetter instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        // Created fresh in Awake, so entries from an earlier instance are not carried over.
        itemsDataInfoDictionary = new Dictionary<Collider, IItemsDataInfo>();
    }

    void OnDisable()
    {
        // Cleared on disable so later lookups do not return a disabled object.
        instance = null;
    }
}

/*
 * Scene singleton holding prefabs assigned in the inspector and, once Start has run, a lookup of
 * them by GameObject name.
 */
using System.Collections.Generic;
using UnityEngine;


public class PrefabManager : MonoBehaviour
{
    public GameObject[] prefabs;
    internal Dictionary<string, GameObject> prefabDic;

    static PrefabManager instance;

    public static PrefabManager Instance
    {
        get
        {
            if (!instance)
            {
                // Searches the scene when Awake hasn't set the instance or OnDisable has cleared
                // it; the result can still be null.
                instance = FindObjectOfType(typeof(PrefabManager)) as PrefabManager;
                if (!instance)
                {
                    Debug.Log("Can not find PrefabManager instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        prefabDic = new Dictionary<string, GameObject>();

        foreach (var prefab in prefabs)
        {
            // Dictionary.Add throws if two prefabs share a name.
            prefabDic.Add(prefab.name, prefab);
        }
    }

    void OnDisable()
    {
        instance = null;
    }
}

/*
 * Central registry for flying reward items: it maps each reward TargetType to a destination
 * transform, supplies the parent that spawned items go under, and tracks every registered item.
 * Instance finds the scene copy lazily, Awake replaces it, and OnDisable clears it so the next
 * access searches again. Each frame, destroyed items are dropped from the tracking list, and
 * ClearFlyInstance finishes and destroys the items still active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIItemFlyManager : MonoBehaviour
{
    [Serializable]
    public enum TargetType
    {
        AdReward,
        GachaBoxReward,
        MissionReward,
        SignInReward
    }

	[Serializable]
	public class RewardTargetConfig
	{
		public TargetType type;
		public Transform targetTransform;
	}

    public Transform flyItemParent;
    public RewardTargetConfig[] rewardTarget;
    public Vector3 positionOffset;

    private List<GameObject> currentActiveContainer;
    private List<GameObject> pendingList;
    private Dictionary<TargetType, Transform> targetTransformDic;
    private static UIItemFlyManager instance;
    public float maxFlyDuration = 1.0f;

    public static UIItemFlyManager Instance
    {
        get
        {
            // Unity's null check also treats a destroyed manager as missing, which triggers a
            // fresh scene search.
            if (!instance)
            {
                instance = FindObjectOfType(typeof(UIItemFlyManager)) as UIItemFlyManager;
                if (!instance)
                {
                    Debug.Log("Can not find UIItemFlyManager instance");
                }
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        currentActiveContainer = new List<GameObject>();
        pendingList = new List<GameObject>();

    }

    private void Start()
	{
		targetTransformDic = new Dictionary<TargetType, Transform>();
		foreach (var rewardConfig in rewardTarget)
		{
			// Dictionary.Add throws if two configs share a type, so each TargetType may appear
			// only once in rewardTarget.
			targetTransformDic.Add(rewardConfig.type, rewardConfig.targetTransform);
		}
	}

	private void OnDisable()
    {
        instance = null;
    }

    private void Update()
    {
        for(int i=0; i<currentActiveContainer.Count; i++)
        {
            // Destroyed items compare equal to null. They are gathered first and removed
            // afterwards, so the list is not changed while it is being indexed.
            if(currentActiveContainer[i] == null)
                pendingList.Add(currentActiveContainer[i]);
        }
        for(int i=0; i<pendingList.Count; i++)
            currentActiveContainer.Remove(pendingList[i]);
        pendingList.Clear();        
    }

    public void RegisterFlyItem(GameObject instance)
    {
        currentActiveContainer.Add(instance);
    }

    public void ClearFlyInstance()
    {
        // Pending completion callbacks run before destroying, so listeners still receive their
        // arrival signal. Icons that already landed and were only disabled or recycled are left.
        foreach(GameObject instance in currentActiveContainer)
        {
            if (!instance.activeSelf)
                continue;
            var viewFlyItem = instance.GetComponent<ViewFlyItem>();
            if (viewFlyItem && viewFlyItem.CompleteAction != null)
                viewFlyItem.CompleteAction();
            Destroy(instance);
        }

        currentActiveContainer.Clear();
    }

    public void PlayFlyDoneAudio(Transform target)
    {
    }

    public Transform GetTarget(TargetType targetType,string powerUpItemName = null)
    {
        Transform target;
        // An unconfigured type leaves target null, and SetTrigger then spawns nothing.
        targetTransformDic.TryGetValue(targetType, out target);
        return target;
    }
}

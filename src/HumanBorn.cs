/*
 * When the spawn manager asks, takes a pooled copy of a prefab and places it on the first child
 * point, handing over all child points as the road it walks. Live units are capped at maxCount.
 * Once the cap has been reached and a unit is freed, spawning waits timeInterval seconds. FreeItem
 * must be called once for each spawned item to keep the count right.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class HumanBorn : BaseSpawnUnit {

    public float timeInterval;

    [FormerlySerializedAs("maxCountOfHuman")]
    public int maxCount;

    float bornTimer = 0;

    int currentCount = 0;

    [ReadOnly]
    public Transform[] bornPositions;

    public override bool TrySpawnItem(GameObject prefab, ObjectPool pool, ElementSpawnManager manager)
    {
        // Every exit returns true, so a true result does not mean that an item was spawned.
        if (currentCount >= maxCount)
        {
            return true;
        }

        // bornTimer is only set when a unit is freed at the cap, so filling up to the cap is
        // immediate; e.g. timeInterval 5 delays the refill by 5 seconds.
        if (Time.time - bornTimer < timeInterval)
        {
            return true;
        }
        var newGo = pool.GetFreeObject(prefab);
        if (newGo == null)
        {
            return true;
        }
        newGo.transform.SetParent(LevelItemManager.Instance.transform);
        newGo.transform.position = bornPositions[0].position;
        var itemInfo = newGo.GetComponent<RevivableItemInfo>();
        // Walking starts at point 1 because the item is placed on point 0.
        itemInfo.theNextRoadPointIndex = 1;
        itemInfo.roadPositions = bornPositions;
        itemInfo.owner = this;
        //初始化 
        itemInfo.InitInstance();
        currentCount++;
        // Items spawned outside the robot area get a robotRequireSize of 100.
        if(!BaseRobot.InRobotRange(newGo.transform.position))
        {
            itemInfo.robotRequireSize = 100;
        }
        return true;
    }

    public override void FreeItem()
    {
        // The timer restarts only when dropping from a full count, so one delay follows each time
        // the cap was reached.
        if(currentCount == maxCount)
        {
            bornTimer = Time.time;
        }
        currentCount--;
    }

    /// <summary>
    /// Collects the direct children in hierarchy order as road points, with point 0 as the spawn
    /// spot.
    /// </summary>
    public override void GetPositions()
    {
        bornPositions = new Transform[transform.childCount];
        int index = 0;
        foreach (Transform tran in transform)
        {
            bornPositions[index] = tran;
            index++;
        }
    }
}

/*
 * Spawn unit that takes cars from the pool, places each at the first of its child waypoints and
 * gives it the whole waypoint array to follow from index 1. currentCount caps how many of its cars
 * exist at once. When a car frees from a full unit the time is stored, so outside solo mode the
 * next spawn waits timeInterval.
 */
using UnityEngine;

public class CarBorn : BaseSpawnUnit
{
    public float timeInterval;

    //孵化的数量达到最大值之后，停止孵化

    //对外暴露，拖动配置
    [UnityEngine.Serialization.FormerlySerializedAs("maxCountOfCars")]
    public int maxCount;

    //汽车在交通工具里面的位置索引，从前到后，数组
    [ReadOnly]
    public Transform[] bornPositions;
    private float bornTimer;
    private int currentCount;

    public override bool TrySpawnItem(GameObject prefab, ObjectPool pool, ElementSpawnManager manager)
    {
        // Returning true while full lets ElementSpawnManager move on to the next unit.
        if (currentCount >= maxCount) return true;

        if (LevelItemManager.Instance.LevelMode != LevelMode.Solo)
        {
            if (Time.time - bornTimer < timeInterval)
            {
                // False keeps the manager on this unit, and it retries with the same prefab after
                // its next interval.
                return false;
            }
        }
        

        GameObject car = pool.GetFreeObject(prefab);
        if (car == null)
        {
            return true;
        }

        car.transform.SetParent(LevelItemManager.Instance.transform);
        car.transform.position = bornPositions[0].position;
        RevivableItemInfo itemInfo = car.GetComponent<RevivableItemInfo>();
        itemInfo.theNextRoadPointIndex = 1;
        itemInfo.roadPositions = bornPositions;
        itemInfo.owner = this;
        itemInfo.InitInstance();    //初始化实例

        currentCount++;

        if (!BaseRobot.InRobotRange(car.transform.position))
        {
            // Cars spawned outside BaseRobot.InRobotRange get robotRequireSize 100.
            itemInfo.robotRequireSize = 100;
        }

        return true;
    }

    public override void FreeItem()
    {
        // The cooldown is stamped only when the count drops from full.
        if (currentCount == maxCount)
        {
            bornTimer = Time.time;
        }
        currentCount--;

    }

    public override void GetPositions()
    {
        // Children are taken in hierarchy order, so the first child is the spawn point.
        bornPositions = new Transform[this.transform.childCount];
        int index = 0;
        foreach (Transform child in this.transform)
        {
            bornPositions[index] = child;
            index++;
        }
    }
}

/*
 * A spawn unit that keeps up to maxCount items standing at fixed child positions. The first call
 * that gets past the checks fills up to maxCount free slots at once, taking each next prefab from
 * the manager. Later calls add one item each, blocked for timeInterval after an item is freed from
 * a full unit. isTakenOver marks occupied slots; StandingReviveItemInfo clears its slot and calls
 * FreeItem when killed. TrySpawnItem returns true on every path.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class StandingItemRevive : BaseSpawnUnit
{
    public float timeInterval;

    /// <summary>
    /// Values saved under the name maxCountOfHuman still load into maxCount.
    /// </summary>
    [FormerlySerializedAs("maxCountOfHuman")] public int maxCount;

    public float rotationY;

    public bool isRandomDirection;

    /// <summary>
    /// GetPositions fills this from the direct children, in child order. Entry i matches
    /// isTakenOver[i].
    /// </summary>
    [ReadOnly]
    public Transform[] revivePositions;

    internal bool[] isTakenOver;

    /// <summary>
    /// Time an item was freed while the unit was full. It stays 0 until that happens.
    /// </summary>
    float bornTimer;

    int currentCount;

    bool initiailzed;

    public override bool TrySpawnItem(GameObject prefab, ObjectPool pool, ElementSpawnManager manager)
    {
        if (currentCount >= maxCount)
            return true;

        // Example: with timeInterval 5, freeing an item from a full unit at t=20 blocks new items
        // until t=25. The check is skipped before initialization, so the first fill happens at
        // once.
        if (Time.time - bornTimer < timeInterval && initiailzed)
        {
            return true;
        }

        if (prefab == null)
            return true;

        if ( !initiailzed )
        {
            initiailzed = true;
            // The loop stops early when the manager has no next prefab. A CreateItem call that
            // finds no free slot or gets no pool object places nothing, so currentCount can end
            // below maxCount.
            for (int i = 0; i < maxCount; i++)
            {
                CreateItem(prefab, pool);
                prefab = manager.GetCurrentPrefab();
                if (prefab == null)
                    break;
            }
        }
        else
        {
            CreateItem(prefab, pool);
        }

        return true;
    }

    public override void FreeItem()
    {
        // Only the step from full to not full records the time, so the refill delay counts from
        // that moment.
        if (currentCount == maxCount)
            bornTimer = Time.time;
        currentCount--;
    }

    public override void GetPositions()
    {
        // Iterating a Transform visits only its direct children.
        revivePositions = new Transform[transform.childCount];
        int index = 0;
        foreach(Transform t in transform)
        {
            revivePositions[index] = t;
            ++index;
        }
    }

    bool CreateItem(GameObject prefab, ObjectPool pool)
    {
        if(isTakenOver == null)
        {
            // Created on first use with one flag per position. GetPositions must have run first,
            // or revivePositions is null.
            isTakenOver = new bool[revivePositions.Length];
        }

        // Finds the first free slot. With flags true, true, false it picks index 2. If every slot
        // is taken, nothing is placed.
        int validIndex = 0;
        foreach (var take in isTakenOver)
        {
            if(take)
            {
                validIndex++;
                continue;
            }
            else
            {
                break;
            }
        }

        if(validIndex == isTakenOver.Length)
        {
            return true;
        }



        var slotPosition = revivePositions[validIndex].position;

        // The slot is marked taken only after the pool returns an object, so an empty pool leaves
        // the slot free.
        var item = pool.GetFreeObject(prefab);
        if (item == null)
            return true;

        isTakenOver[validIndex] = true;
        item.transform.SetParent(LevelItemManager.Instance.transform);
        item.transform.position = slotPosition;

        item.transform.rotation = isRandomDirection ? Quaternion.Euler(new Vector3(0,Random.Range(0f, 360f),0)):Quaternion.Euler(new Vector3(0, rotationY, 0)) ;

        // The prefab must carry this info component. It stores its owner and slot index so Kill
        // can release both.
        var info = item.GetComponent<StandingReviveItemInfo>();
        info.standingItemRevive = this;
        info.takenIndex = validIndex;
        info.InitInstance();
        currentCount++;
        if (!BaseRobot.InRobotRange(item.transform.position))
            info.robotRequireSize = 100;
        return true;
    }
}

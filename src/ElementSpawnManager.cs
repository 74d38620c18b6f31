/*
 * Feeds pooled prefabs to a rotating list of spawn units. At Start it numbers each prefab config
 * and maps prefab to config. It registers the prefabs with the pool one per registerInterval in a
 * coroutine, or all at once in solo mode, where every unit then gets a single spawn attempt.
 * Outside solo mode a loop waits prepareTime, then every spawnInterval asks the current unit to
 * spawn the chosen prefab, moving to the next unit only when the unit returns true, until
 * stopSpawnTime. The pool reports through GetFreeObject and SetFreeObject, which take a prefab out
 * of the random choice when its free queue empties and add it back when an object frees.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElementSpawnManager : MonoBehaviour
{
    [Serializable]
    public class PrefabConfig : IEquatable<PrefabConfig>
    {
        public int maxCount;
        public GameObject prefab;
        internal int guid;

        /// <summary>
        /// Equality is by guid alone, which Start sets to the array position; List.Remove in
        /// GetFreeObject matches configs through this.
        /// </summary>
        public bool Equals(PrefabConfig other)
        {
            return other.guid == this.guid;
        }
    }

    //注册的周期
    public float registerInterval;

    //孵化的周期
    public float spawnInterval;

    //孵化之前提前的等待时间
    public float prepareTime;

    //单人模式，将相关逻辑放在光开始的时候初始化
    public bool soloMode;

    //管理者不做任何的改变，但是在孵化的时候回检查，pool中的容器那些为空
    //如果为空的话，则从整个列表中扣除
    public ObjectPool pool;

    //用于注册缓存池
    public PrefabConfig[] prefabConfigs;

    //每一个 UnitBrithRoads 都挂载这个脚本
    [ReadOnly]
    public List<BaseSpawnUnit> spawnUnitsList;

    /// <summary>
    /// When set, this manager builds no containers of its own and forwards prefab choice and pool
    /// notifications to the target.
    /// </summary>
    public ElementSpawnManager redirectManager = null;

    private BaseSpawnUnit currentSpawnUnit;
    private WaitForSeconds intervalWait;
    private WaitForSeconds registerWait;      //注册，根据注册周期 间隔可能在Start中初始化

    //当前选择的Prefab
    private GameObject currentSelectPrefab;

    //降接收到的预制体，消耗掉的数量超过maximum的值，移除
    private List<PrefabConfig> validPrefabContainer = null;

    private Dictionary<GameObject, PrefabConfig> configContainer = null;
    
    //进入清理状态
    public float stopSpawnTime;

    void Start()
    {
        if (redirectManager == null)
        {
            validPrefabContainer = new List<PrefabConfig>();
            configContainer = new Dictionary<GameObject, PrefabConfig>();

            int index = 0;
            foreach (var item in prefabConfigs)
            {
                item.guid = index;
                configContainer.Add(item.prefab, item);
                ++index;

            }
            if (!soloMode)
            {
                StartCoroutine(RegisterPrefabInPool());
            }
        }


        if (!soloMode)
        {
            // The inspector value is a duration from Start, turned here into an absolute Time.time
            // deadline.
            stopSpawnTime = Time.time + stopSpawnTime;
            StartCoroutine(ScheduleSpawnItem());
        }
        else
        {
            SyncRegisterPrefabInPool();
            SpawnItems();
        }
    }

    private void SyncRegisterPrefabInPool()
    {
        foreach (var item in prefabConfigs)
        {
            pool.RegisterPrefab(item.prefab, item.maxCount, false, item.maxCount);
            validPrefabContainer.Add(item);
        }
    }

    private void SpawnItems()
    {

        // Solo mode makes one pass with a freshly chosen prefab per unit and stops at the first
        // unit for which nothing is available.
        foreach (var spawnUnit in spawnUnitsList)
        {
            UpdateCurrentPrefab();
            if (currentSelectPrefab == null)
            {
                //如果进入下一轮的时候依旧没东西
                break;
            }

            //一定会孵化 成功
            spawnUnit.TrySpawnItem(currentSelectPrefab, pool, this);
        }

    }

    IEnumerator RegisterPrefabInPool()
    {
        registerWait = new WaitForSeconds(registerInterval);

        foreach (var item in prefabConfigs)
        {
            pool.RegisterPrefab(item.prefab, item.maxCount, false, item.maxCount);
            validPrefabContainer.Add(item);//缓存池中注册了新的资源
            // A prefab becomes choosable only once registered, so prefabs enter the random choice
            // one per registerInterval.
            yield return registerWait;
        }
    }

    IEnumerator ScheduleSpawnItem()
    {
        intervalWait = new WaitForSeconds(spawnInterval);

        // Rotation: the front unit becomes current and moves to the back. With units A, B, C the
        // current unit is A and the list becomes B, C, A; after a success it is B, then C, A, B.
        currentSpawnUnit = spawnUnitsList[0];
        spawnUnitsList.RemoveAt(0);
        spawnUnitsList.Add(currentSpawnUnit);

        yield return new WaitForSeconds(prepareTime);

        while (true)
        {
            if (Time.time > stopSpawnTime)
            {
                //进入清理阶段
                break;
            }

            // The wait comes before each attempt, so attempts are at least spawnInterval apart,
            // after the initial prepareTime.
            yield return intervalWait;

            //0. 获取申请空闲对象的配置
            if (currentSelectPrefab == null)
            {
                UpdateCurrentPrefab();
            }

            // With no free prefab the loop keeps waiting on the same unit.
            if (currentSelectPrefab == null) continue;

            //1. 试着添加
            bool success = currentSpawnUnit.TrySpawnItem(currentSelectPrefab, pool, this);

            //2. 如果添加成功，开始下一次尝试
            if (success)
            {
                // Clearing the prefab makes the next attempt draw a fresh random one. A failed
                // attempt keeps both prefab and unit for the retry.
                currentSelectPrefab = null;
                currentSpawnUnit = spawnUnitsList[0];
                spawnUnitsList.RemoveAt(0);
                spawnUnitsList.Add(currentSpawnUnit);
            }
        }
    }

    private void UpdateCurrentPrefab()
    {
        if (redirectManager != null)
        {
            currentSelectPrefab = redirectManager.GetCurrentPrefab();
        }
        else
        {
            if (validPrefabContainer.Count == 0)
            {
                currentSelectPrefab = null;
                return;
            }

            // Every entry in validPrefabContainer is equally likely.
            var randomIndex = UnityEngine.Random.Range(0, validPrefabContainer.Count);
            var config = validPrefabContainer[randomIndex];

            currentSelectPrefab = config.prefab;
        }
    }

    public GameObject GetCurrentPrefab()
    {
        if (validPrefabContainer.Count == 0)
        {
            return null;
        }

        var randomIndex = UnityEngine.Random.Range(0, validPrefabContainer.Count);
        var config = validPrefabContainer[randomIndex];

        return config.prefab;
    }

    public void SetFreeObject(ObjectPool.PrefabConfig config)
    {
        if (redirectManager != null)
        {
            redirectManager.SetFreeObject(config);
            return;
        }

        PrefabConfig args = null;
        if (configContainer.TryGetValue(config.prefab, out args))
        {
            // A config is added back only when the prefab's free queue holds exactly one object;
            // further frees that raise the count add nothing.
            if (config.freeQueue.Count != 1) return;

            //增加一个空闲对象
            validPrefabContainer.Add(args);
        }
    }

    public void GetFreeObject(ObjectPool.PrefabConfig config)
    {
        if (redirectManager != null)
        {
            redirectManager.GetFreeObject(config);
            return;
        }

        PrefabConfig args = null;
        if (configContainer.TryGetValue(config.prefab, out args))
        {
            // A config is removed only once the free queue is empty, so an exhausted prefab stops
            // being chosen.
            if (config.freeQueue.Count > 0) return;

            //移除掉没在缓存池中的预制体
            validPrefabContainer.Remove(args);
        }
    }
}

/*
 * Reuses GameObject instances per prefab. Each PrefabConfig keeps a queue of inactive free
 * instances parked under its own group node beneath freeNode, plus a list of active ones.
 * instanceDictionary maps every pooled instance back to its config so SetFreeObject can return it.
 * Configs come from the Inspector list in Awake or from RegisterPrefab at runtime, and both
 * preload instances at once. Released free instances are not destroyed immediately; they are
 * queued and destroyed one per frame in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour, IObjectPool
{
    public List<PrefabConfig> prefabConfigList;

    /// <summary>
    /// Instances waiting for destruction; UpdateReleaseQueue destroys one each frame, so a large
    /// release is spread over many frames.
    /// </summary>
    internal Queue<GameObject> releaseQueue = new Queue<GameObject>();

    /// <summary>
    /// Maps pooled instances to their config; objects made for unregistered prefabs are missing
    /// here, so SetFreeObject destroys them.
    /// </summary>
    private Dictionary<GameObject, PrefabConfig> instanceDictionary = new Dictionary<GameObject, PrefabConfig>();

    private Dictionary<GameObject, PrefabConfig> prefabDictionary = new Dictionary<GameObject, PrefabConfig>();

    public Transform freeNode;

    public ElementSpawnManager spawnManager;

    public int autoRegisterCount = 3;

    public Dictionary<GameObject, PrefabConfig> PrefabDictionary
    {
        get
        {
            return prefabDictionary;
        }
    }

    [System.Serializable]
    public class PrefabConfig
    {
        public GameObject prefab;
        public int preloadNumber = 20;
        public bool willGrow = true;
        internal Transform parentNode;
        internal Queue<GameObject> freeQueue = new Queue<GameObject>();
        internal List<GameObject> activeQueue = new List<GameObject>();
        internal ObjectPool owner;
        /// <summary>
        /// Upper limit on free instances kept; 0, the default for Inspector configs, means no
        /// limit.
        /// </summary>
        internal int poolCapacity;

        public void Preload()
        {
            for (int i = 0; i < preloadNumber; i++)
            {
                AddInstance();
            }
        }

        public void PreloadExtraNumber(int number)
        {
            preloadNumber += number;
            // The cap follows the grown preload count, e.g. 20 preloaded plus 5 extra gives a
            // preloadNumber and poolCapacity of 25.
            poolCapacity = preloadNumber;
            for (int i = 0; i < number; i++)
            {
                AddInstance();
            }
        }

        public void ReleaseAllInstance()
        {
            // Only free instances are queued for destruction; active ones stay in the scene.
            foreach (GameObject instance in freeQueue)
            {
                owner.releaseQueue.Enqueue(instance);
            }

            freeQueue.Clear();
            preloadNumber = 0;
        }

        private void AddInstance()
        {
            GameObject insGO = Instantiate(prefab);
            // New instances are registered before parking, so the owning pool can map them back
            // when they are returned.
            owner.instanceDictionary.Add(insGO, this);
            SetPooledObject(insGO);
        }

        public bool ContainsValidObject()
        {
            return freeQueue.Count > 0 || willGrow;
        }

        public GameObject GetPooledObject()
        {
            GameObject result = null;

            bool waitingLoading = false;


            // With nothing free, a growable config makes one new instance; otherwise the caller
            // gets null.
            if (freeQueue.Count == 0)
            {
                if (willGrow)
                {
                    AddInstance();
                }
                else
                {
                    return null;
                }
            }

            if (!waitingLoading)
            {
                result = freeQueue.Dequeue();
            }

            // Detaches from the group node to the scene root before activating.
            result.transform.SetParent(null, false);
            result.SetActive(true);

            activeQueue.Add(result);
            return result;
        }

        public void SetPooledObject(GameObject instance)
        {
            // Ignores an instance that is already free, so returning it twice does not queue it
            // twice.
            if (freeQueue.Contains(instance))
            {
                return;
            }

            activeQueue.Remove(instance);
            // Full pool: with capacity 20 and 20 already free, a 21st return unregisters and
            // destroys the instance.
            if (poolCapacity != 0 && freeQueue.Count >= poolCapacity)
            {
                owner.instanceDictionary.Remove(instance);
                GameObject.Destroy(instance);
                return;
            }

            instance.SetActive(false);
            instance.transform.SetParent(parentNode, false);
            instance.transform.localPosition = Vector3.zero;
            IPooledObject pooledObject = instance.GetComponent<IPooledObject>();
            if (pooledObject != null)
            {
                // Pooled components receive a reference to the owning pool.
                pooledObject.Pool = owner;
            }

            freeQueue.Enqueue(instance);
        }
    }
    // Use this for initialization
    void Awake()
    {
        foreach (PrefabConfig pc in prefabConfigList)
        {
            pc.owner = this;
            // Dictionary.Add throws if two Inspector configs share a prefab.
            prefabDictionary.Add(pc.prefab, pc);

            GameObject groupGO = new GameObject(pc.prefab.name);
            groupGO.transform.SetParent(freeNode, false);
            groupGO.transform.localPosition = Vector3.zero;
            pc.parentNode = groupGO.transform;

            pc.Preload();
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateReleaseQueue();
    }

    private void UpdateReleaseQueue()
    {
        if (releaseQueue.Count == 0)
        {
            return;
        }

        Destroy(releaseQueue.Dequeue());
    }

    public void RegisterPrefab(GameObject prefab, int preloadNumber, bool willGrow, int capacity)
    {
        // A prefab already registered keeps its existing config; the new settings are ignored.
        if (prefabDictionary.ContainsKey(prefab))
        {
            return;
        }

        PrefabConfig pc = new PrefabConfig() { prefab = prefab, preloadNumber = preloadNumber, willGrow = willGrow, owner = this, poolCapacity = capacity };
        prefabDictionary.Add(pc.prefab, pc);

        GameObject groupGO = new GameObject(pc.prefab.name);
        groupGO.transform.SetParent(freeNode, false);
        groupGO.transform.localPosition = Vector3.zero;
        pc.parentNode = groupGO.transform;

        pc.Preload();
    }

    public bool CheckPrefabInPool(GameObject prefab)
    {
        return prefabDictionary.ContainsKey(prefab);
    }

    public bool CheckPrefabHasValidObject(GameObject prefab)
    {
        if (!CheckPrefabInPool(prefab))
        {
            return false;
        }

        return prefabDictionary[prefab].ContainsValidObject();
    }

    public int GetPreloadNumber(GameObject prefab)
    {
        PrefabConfig config;
        if (!prefabDictionary.TryGetValue(prefab, out config))
        {
            return 0;
        }

        return config.preloadNumber;
    }

    public GameObject GetFreeObject(GameObject prefab)
    {
        PrefabConfig config;
        // Unregistered prefabs get a one-off instance that is activated and initialized but never
        // pooled.
        if (!prefabDictionary.TryGetValue(prefab, out config))
        {
            GameObject ins = Instantiate(prefab);
            ins.SetActive(true);

            IPooledObject poolObject = ins.GetComponent<IPooledObject>();
            if (poolObject != null)
            {
                poolObject.InitInstance();
            }

            return ins;
        }

        GameObject instance = config.GetPooledObject();
        if (spawnManager != null)
        {
            // spawnManager is told which config handed out an object, and told again in
            // SetFreeObject when one returns.
            spawnManager.GetFreeObject(config);
        }

        return instance;
    }

    public void SetFreeObject(GameObject instance)
    {
        PrefabConfig config;
        if (!instanceDictionary.TryGetValue(instance, out config))
        {
            Destroy(instance);
            return;
        }

        config.SetPooledObject(instance);

        if (spawnManager != null)
        {
            spawnManager.SetFreeObject(config);
        }
    }

    public void ReleaseInstance(GameObject prefab)
    {
        PrefabConfig pc;
        if (!prefabDictionary.TryGetValue(prefab, out pc))
        {
            return;
        }

        // Free instances are unregistered before the config hands them to the release queue; the
        // prefab then counts as unregistered.
        foreach (GameObject instance in pc.freeQueue)
        {
            instanceDictionary.Remove(instance);
        }
        pc.ReleaseAllInstance();
        prefabDictionary.Remove(prefab);
    }

    public void ReleaseAllInstance()
    {
        // Each registered instance's config empties its free queue; then every instance mapping
        // and the Inspector list are cleared.
        foreach (KeyValuePair<GameObject, PrefabConfig> pair in instanceDictionary)
        {
            pair.Value.ReleaseAllInstance();
        }

        instanceDictionary.Clear();
        prefabConfigList.Clear();
    }
}

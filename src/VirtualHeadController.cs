/*
 * Generates simulated rivals for a matching screen and times the wait. RandomRival picks the
 * configuration for a game type and draws a load time per rival from weighted brackets. It also
 * draws distinct flag and head sprite names, shuffles them and pairs them with the times, then
 * starts a timer for the longest time plus delayTimeEnterGame. Update reports elapsed time each
 * frame and runs the completion callback once at the end. One instance persists across scene
 * loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravetix;


public class VirtualHeadController : MonoBehaviour
{
    [SerializeField] SpriteTable flagSpriteTable;
    [SerializeField] SpriteTable headSpriteTable;
    [SerializeField] List<GameVirtualRivalConfig> gameVirtualRivalConfig;
    [SerializeField] List<RandomTimeConfig> randomTimeConfig;
    [SerializeField] float delayTimeEnterGame;

    [Serializable]
    public class RandomTimeConfig
    {
        public Vector2 rangeTime;
        public float weight;
        internal float normalizedWeight;
    }

    [Serializable]
    public class GameVirtualRivalConfig
    {
        public GameType gameType;
        public int rivalCount;
        public Vector2 nomalFlagCountRange;
    }


    /// <summary>
    /// Set by a successful RandomRival and cleared when the timer ends. Update does nothing while
    /// it is false.
    /// </summary>
    bool begainTime;
    Timer timer;
    Action RandomRivalCallBack;
    Action<float> UpdateTimerAction;
    internal List<VirtualItemConfig> randomVirtualList;

    private static VirtualHeadController instance;

    public static VirtualHeadController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<VirtualHeadController>();
                if (!instance)
                {
                    Debug.Log("Can not find VirtualHeadController instance");
                }
            }

            return instance;
        }
    }

    #region 生命周期函数

    private void Awake()
    {
        // The scene loaded again brings a second controller; the one kept from before stays.
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        DontDestroyOnLoad(this);
    }

    void Start()
    {
        timer=new Timer();
        // Builds the cumulative weights RandomVirtualFindTime relies on. The timer is also created
        // here, so RandomRival needs Start to have run first.
        NormalizedWeight();
    }

    void Update()
    {
        if (!begainTime)
        {
            return;
        }

        // IsEnd is checked before timer.Update, so the completion callback runs one frame after
        // the update that finished the timer. That frame still passes elapsed time to the progress
        // callback.
        if (timer.IsEnd)
        {
            begainTime = false;
            if (RandomRivalCallBack != null)
            {
                RandomRivalCallBack();
                RandomRivalCallBack = null;
            }
        }
        timer.Update();
        if (UpdateTimerAction != null)
        {
            UpdateTimerAction(timer.Elapsed);
        }
    }

    #endregion

    public string GetSpriteNameByIndex(int index)
    {
        if (index > headSpriteTable.spriteList.Count - 1)
        {
            return null;
        }

        return headSpriteTable.spriteList[index].name;
    }

    public List<VirtualItemConfig>  RandomRival(GameType type,Action findDown,Action<float> updateTimer=null)
    {
        RandomRivalCallBack = findDown;
        UpdateTimerAction = updateTimer;

        GameVirtualRivalConfig rivalConfig = null;

        // There is no break, so when several entries share a game type the last one wins. An
        // unconfigured type logs an error and returns null without starting the timer, though the
        // callbacks are already stored.
        foreach (var item in gameVirtualRivalConfig)
        {
            if (item.gameType == type)
            {
                rivalConfig = item;
            }
        }

        if (rivalConfig == null)
        {
            Debug.LogErrorFormat("gameVirtualRivalConfig don't config this type{0}",type);
            return null;
        }

        begainTime = true;

        List<VirtualItemConfig> randomVirtualFindTimeList = new List<VirtualItemConfig>();
        RandomVirtualFindTime(rivalConfig, randomVirtualFindTimeList);
       

        List<string> randomVirtualFindFlagIconList = new List<string>();
        List<bool> isFlagContainer = new List<bool>();
        RandomFlagIcon(rivalConfig, randomVirtualFindFlagIconList, isFlagContainer);
        BreakSort(randomVirtualFindFlagIconList, isFlagContainer);

        var maxTime = 0f;
        // Pairs the i-th time with the i-th shuffled name, so only as many names are used as there
        // are time entries. For example, times 2.1, 4.7 and 3.0 with delayTimeEnterGame 1 give a
        // 5.7 second wait.
        for (int i = 0; i < randomVirtualFindTimeList.Count; i++)
        {
            var itemConfig = randomVirtualFindTimeList[i];
            itemConfig.iconName = randomVirtualFindFlagIconList[i];
            itemConfig.isFlagIcon = isFlagContainer[i];
            if(maxTime<itemConfig.time)
            {
                maxTime = itemConfig.time;
            }
        }

        timer.Duration =maxTime+delayTimeEnterGame;
        timer.Reset();

        if(randomVirtualList==null)
        {
            randomVirtualList = new List<VirtualItemConfig>();
        }
        randomVirtualList.Clear();
        randomVirtualList.AddRange(randomVirtualFindTimeList);
        return randomVirtualFindTimeList;

    }

    /// <summary>
    /// Makes rivalCount uniform draws in 0..1. For each draw, it picks the first bracket whose
    /// cumulative normalizedWeight reaches the draw, then a time uniformly within that bracket's
    /// rangeTime, and records the bracket index. With normalized weights 0.25 and 1.0, a draw of
    /// 0.6 selects bracket 1.
    /// </summary>
    void RandomVirtualFindTime(GameVirtualRivalConfig config,List<VirtualItemConfig> container)
    {
        List<float> randomList = new List<float>();
        for (int i = 0; i < config.rivalCount; i++)
        {
            randomList.Add(UnityEngine.Random.Range(0,1f));
        }

        foreach (var item in randomList)
        {
            for (int i = 0; i < randomTimeConfig.Count; i++)
            {
                if (item <= randomTimeConfig[i].normalizedWeight)
                {
                    var rangeTime = randomTimeConfig[i].rangeTime;
                    var time = UnityEngine.Random.Range(rangeTime.x, rangeTime.y);
                    container.Add(new VirtualItemConfig() { index = i, time = time });
                    break;
                }
            }
        }

        return;
    }

    void RandomFlagIcon(GameVirtualRivalConfig config,List<string> container,List<bool> isFlagContainer)
    {
        container.Clear();
        isFlagContainer.Clear();

        // nomalFlagCountRange is a float range, so flagCount and headCount are floats and each
        // loop runs up to the next whole number. For example, a draw of 2.3 with rivalCount 5
        // gives 3 flags and, from 2.7, 3 heads.
        var flagCount = UnityEngine.Random.Range(config.nomalFlagCountRange.x, config.nomalFlagCountRange.y);
        var headCount = config.rivalCount - flagCount;
        int nomalFlag = 0;
        while (nomalFlag < flagCount)
        {
            var indexFlag = UnityEngine.Random.Range(0, flagSpriteTable.spriteList.Count);
            var flagSprite = flagSpriteTable.spriteList[indexFlag];
            // Redraws until the name is new to the container, which also holds names already taken
            // from the other table, so all names in the result are distinct.
            if (container.Contains(flagSprite.name))
            {
                continue;
            }
            container.Add(flagSprite.name);
            isFlagContainer.Add(true);
            nomalFlag++;
        }


        int headIndex = 0;
        while (headIndex<headCount)
        {
            var indexHead = UnityEngine.Random.Range(0, headSpriteTable.spriteList.Count);
            var headSprite = headSpriteTable.spriteList[indexHead];
            if (container.Contains(headSprite.name))
            {
                continue;
            }
            container.Add(headSprite.name);
            isFlagContainer.Add(false);
            headIndex++;
        }

        return;
    }

    /// <summary>
    /// Shuffles both lists with the same permutation by repeatedly moving a random remaining
    /// element out of the copies, which keeps each name with its flag marker.
    /// </summary>
    void BreakSort(List<string> container,List<bool> boolContainer)
    {
        var cloneData = new List<string>();
        cloneData.AddRange(container);
        container.Clear();
        var cloneIsFlag = new List<bool>();
        cloneIsFlag.AddRange(boolContainer);
        boolContainer.Clear();
     
        while (cloneData.Count>0)
        {
            var index = UnityEngine.Random.Range(0, cloneData.Count);
            container.Add(cloneData[index]);
            cloneData.RemoveAt(index);
            boolContainer.Add(cloneIsFlag[index]);
            cloneIsFlag.RemoveAt(index);
        }
    }

    /// <summary>
    /// Turns the weights into a cumulative distribution: weights 1 and 3 give normalizedWeight
    /// values of 0.25 and 1.0. A zero total logs an error and leaves normalizedWeight untouched.
    /// </summary>
    void NormalizedWeight()
    {
        float total=0;
        foreach (var item in randomTimeConfig)
        {
            total += item.weight;
        }
        if (total == 0)
        {
            Debug.LogError("Invalid time weight", gameObject);
            return;
        }
        float last = 0;
        foreach (var item in randomTimeConfig)
        {
            item.normalizedWeight = item.weight / total + last;
            last += item.weight / total;
        }
    }
}



/// <summary>
/// One generated rival: index is its chosen time bracket, time is its load delay, and iconName with
/// isFlagIcon describe the sprite drawn for it.
/// </summary>
public class VirtualItemConfig
{
    public int index;
    public string iconName;
    public bool isFlagIcon;
    public float time;
}

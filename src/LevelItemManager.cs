/*
 * Scene singleton that tracks every live item and every hole in the level. Items register on start
 * and unregister when eaten, which drives the solo progress bar as eaten over registered. Eaten
 * items marked for revival wait in a list that Update ticks until reviveTimer seconds pass, and
 * are then reactivated through OnStart. Holes register by player name, which lets
 * UpdateTopHoleMedal move the medal to the current leader, even when the leader is reported before
 * any hole exists. Awake picks the mode from whichever view model is assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 关卡物体管理系统【临时增加】
/// </summary>
public class LevelItemManager : MonoBehaviour
{
    const int MaxPlayerLevel = 10;

    public GameObject medal;
    public SoloGameViewModel soloGameVM;
    public BattleRoyaleViewModel royaleGameVM;

    public int royaleReviveCount;
    
    //内含物品
    internal List<ItemInfo> elementContainer;
    //洞容器 
    internal List<PlayerController> holesContainer;

    /// <summary>
    /// Hole now wearing the medal, or null.
    /// </summary>
    PlayerController topHole;
    /// <summary>
    /// Leader name stored when UpdateTopHoleMedal runs before any hole has registered; the matching
    /// RegisterHole uses it up.
    /// </summary>
    string topHoleName;
    Dictionary<String, PlayerController> holeDictionary;


    //临时容器，用于优化机器人、玩家寻找境内物品
    Dictionary<int, List<ItemInfo>> optimizeContainer;

    /// <summary>
    /// Items that also implement IAnimatedItem, kept in step with elementContainer.
    /// </summary>
    List<IAnimatedItem> manAnimators;

    //进度
    float totalCount;
    /// <summary>
    /// Counts every unregistration, including items that later revive.
    /// </summary>
    float eatenCount;

    //重生物体容器
    Queue<ItemInfo> royaleFreeQueue;
    /// <summary>
    /// Items waiting to revive; Update advances each entry's reviveTimer.
    /// </summary>
    List<ItemInfo> royaleFreeList;

    //重生计时
    public float reviveTimer = 30;

    //游戏模式
    LevelMode levelMode;

    public LevelMode LevelMode
    {
        get
        {
            return levelMode;
        }
    }

    //单例模式
    private static LevelItemManager instance;

    void Awake()
    {
        instance = this;
        // Solo is chosen if both view models are set; with neither set, levelMode keeps its
        // default value.
        if (soloGameVM != null)
        {
            levelMode = LevelMode.Solo;
        }
        else if (royaleGameVM != null)
        {
            levelMode = LevelMode.BattleRoyale;
        }

        royaleFreeQueue = new Queue<ItemInfo>();
        royaleFreeList = new List<ItemInfo>();
    }

    void Update()
    {
        if(royaleFreeList.Count == 0)
        {
            return;
        }
        int index = 0;
        // index only advances when an entry stays, because a removal shifts the next entry into
        // the current slot; e.g. removing item 0 of [A, B] leaves B at 0, checked next pass.
        while(index < royaleFreeList.Count)
        {
            if(royaleFreeList[index] == null)
            {
                // Destroyed items are dropped from the list.
                royaleFreeList.Remove(royaleFreeList[index]);
            }
            else if(royaleFreeList[index].reviveTimer > reviveTimer)
            {
                // After more than reviveTimer seconds (30 by default) the item is reactivated, and
                // OnStart resets and re-registers it.
                ItemInfo element = royaleFreeList[index];
                element.gameObject.SetActive(true);
                element.OnStart();
                royaleFreeList.Remove(element);
            }
            else
            {
                // The wait grows by frame time only while this manager updates.
                royaleFreeList[index].reviveTimer += Time.deltaTime;
                index++;
            }
        }
    }

    /// <summary>
    /// 游戏结束销毁实例
    /// </summary>
    void OnDisable()
    {
        instance = null;
    }

    private void UpdateProgress()
    {
        if (levelMode != LevelMode.Solo)
        {
            return;
        }
        // e.g. 30 eaten of 120 registered gives 0.25.
        float progress = eatenCount / totalCount;
        soloGameVM.UpdateProgress(progress);
    }

    //单例属性
    public static LevelItemManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(LevelItemManager)) as LevelItemManager;
                if (!instance)
                {
                    Debug.Log("Can not find LevelItemManager instance");
                }
            }
            return instance;
        }
    }

    public void RegisterElement(ItemInfo target)
    {
        totalCount++;
       
        // Created when the first item registers, so these collections are null until then.
        if (elementContainer == null)
        {
            manAnimators = new List<IAnimatedItem>();
            optimizeContainer = new Dictionary<int, List<ItemInfo>>();
            elementContainer = new List<ItemInfo>();
        }
        elementContainer.Add(target);
        

        if(target is IAnimatedItem)
        {
            manAnimators.Add(target as IAnimatedItem);
        }

        UpdateProgress();
    }

    public void UnregisterElement(ItemInfo target, Animator animator = null)
    {
        // Counted before removal, whether or not the target was in the list.
        eatenCount++;
        elementContainer.Remove(target);
        if (target is IAnimatedItem)
        {
            manAnimators.Remove(target as IAnimatedItem);
        }
        UpdateProgress();

        // The default LevelMode value also qualifies for revival here.
        if(levelMode == LevelMode.BattleRoyale || levelMode == default(LevelMode))
        {
            if (target.reviveInRoyaleMode)
            {
                royaleFreeQueue.Enqueue(target);
                // Timer zeroed so the wait starts now.
                target.reviveTimer = 0;
                royaleFreeList.Add(target);
            }
        }
    }

    public void RegisterHole(PlayerController target)
    {
        // Created on the first hole; a null holeDictionary is how UpdateTopHoleMedal knows that no
        // hole has registered yet.
        if(holesContainer == null)
        {
            holesContainer = new List<PlayerController>();
            holeDictionary = new Dictionary<String, PlayerController>();
        }
        // Each registered hole is checked against a leader name stored before any hole existed.
        if(!string.IsNullOrEmpty(topHoleName) && target.playerName == topHoleName)
        {
            topHole = target;
            topHoleName = null;
            topHole.AttachMedal(medal);
        }
        holesContainer.Add(target);
        // Player names must be unique, since Dictionary.Add throws on a duplicate key.
        holeDictionary.Add(target.playerName, target);

        if(levelMode == LevelMode.BattleRoyale)
        {
            // The royale view shows the number of live holes.
            royaleGameVM.HoleCount = holesContainer.Count;
        }
    }

    public void UnregisterHole(PlayerController target)
    {
        holesContainer.Remove(target);
        holeDictionary.Remove(target.playerName);
        // A leaving hole that holds the medal gives it back to this manager.
        DettachMedal(target);

        if (levelMode == LevelMode.BattleRoyale)
        {
            royaleGameVM.HoleCount = holesContainer.Count;
        }
    }

    public void UpdateTopHoleMedal(string playerName)
    {
        if(levelMode == LevelMode.Solo)
        {
            return;
        }
        // With no hole registered yet, the name is kept for RegisterHole to apply.
        if(holeDictionary == null)
        {
            topHoleName = playerName;
            return;
        }
        // The indexer throws KeyNotFoundException for a name that no registered hole has.
        PlayerController newTop = holeDictionary[playerName];
        // Same leader as before: the medal is not attached again.
        if(newTop == topHole)
        {
            return;
        }
        topHole = newTop;
        topHole.AttachMedal(medal);
    }

    public void DettachMedal(PlayerController hole)
    {
        if(topHole != hole)
        {
            return;
        }
        // The medal returns under this manager so it stays in the scene rather than following the
        // departing hole.
        medal.transform.SetParent(transform);
        topHole = null;
    }
}

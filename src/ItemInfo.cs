/*
 * Holds per-item state for things a hole can eat: level, score, unlock and lock flags, and the
 * physics switch that lets the item drop. OnStart registers the item with LevelItemManager and
 * freezes its Rigidbody, and StartFallDown unfreezes it once. Kill unregisters the item and either
 * destroys it or, if it revives in royale mode, only deactivates it, so LevelItemManager can later
 * reactivate it and run OnStart again. Equality is by the instance ID captured in OnStart, so
 * comparisons only mean something after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Assertions;
using System;

/// <summary>
/// 添加得分后不立即评级
/// 在评级之前，增加开始掉落的接口
/// </summary>
public class ItemInfo : MonoBehaviour, IItemsDataInfo, System.Collections.IEqualityComparer, IEqualityComparer<ItemInfo>, IEquatable<ItemInfo>, IEatableTarget
{
    
    //评级： 1-4
    public int eatLevel;
    /// <summary>
    /// Points returned by GetRewardExp.
    /// </summary>
    public int score;

    public bool isRevivable;//是否会重生
    public string itemId;
    public Material lockedMaterial;
    public int robotRequireSize;

    [Header("BattleRoyale")]
    public bool reviveInRoyaleMode;//裂谷模式是否会重生
    public AdsorbedItem adsorbedItem;

    internal bool isDead = false;// 是否死亡
    internal bool unlocked = false;

    internal bool holeLocked;//被黑洞锁定

    /// <summary>
    /// Robot currently aiming at this item; it is told to cancel the target when the item restarts
    /// in OnStart.
    /// </summary>
    internal BaseRobot lockedOwner;

    protected float fallDownTimer; //掉落计时器
    protected bool isFalling; //是否处于掉落状态
    protected Rigidbody selfRig;

    /// <summary>
    /// Seconds since the item was freed; LevelItemManager.Update advances it and compares it.
    /// </summary>
    internal float reviveTimer = 0;//裂谷模式重生计时器

    /// <summary>
    /// True while the Rigidbody is kinematic and gravity-free, so StartFallDown switches physics on
    /// only once.
    /// </summary>
    bool posFrozen;

    /// <summary>
    /// Instance ID copied in OnStart and used by every equality and hash method below.
    /// </summary>
    int guid;

    /// <summary>
    /// Pose captured at first start, used to put a revived item back where it began.
    /// </summary>
    Vector3 startPosition;
    Quaternion startRotation;

    public Vector3 TargetPosition
    {
        get
        {
            return transform.position;
        }
    }

    void Start()
    {
        // Captured only here, before OnStart, so a revival resets to the original spot rather than
        // to where the item died.
        startPosition = transform.position;
        startRotation = transform.rotation;

        OnStart();
    }
    
    /// <summary>
    /// 初始化数据记录表
    /// </summary>
    public virtual void OnStart()
    {
        guid = GetInstanceID();

        // 初始化开始物品不受重力影响
        selfRig = GetComponent<Rigidbody>();

        selfRig.useGravity = false;
        selfRig.isKinematic = true;

        // Scale is reset to 1 on each start or revival.
        transform.localScale = Vector3.one;

        posFrozen = true;
        
        // Rechecked on each start; the base CheckUnlock always returns true, so only an override
        // can leave an item locked.
        unlocked = CheckUnlock(itemId);
        // Each call, including one from a revival, registers the item with the manager again.
        LevelItemManager.Instance.RegisterElement(this);

        isDead = false;

        isFalling = false;

        fallDownTimer = 0;

        //BattleRoyale mode revive reset
        if (reviveInRoyaleMode)
        {
            // A royale-mode item returns to its stored start pose.
            transform.position = startPosition;
            transform.rotation = startRotation;
        }

        if (lockedOwner != null)
        {
            // Any robot still locked on this item is told to cancel it.
            lockedOwner.ForceCancelTaget(transform);
        }
        
    }


    /// <summary>
    /// 得分
    /// </summary>
    /// <returns></returns>
    public int GetRewardExp()
    {
        return score;
    }

    /// <summary>
    /// 获得评级
    /// </summary>
    /// <returns></returns>
    public int GetItemLevel()
    {
        return eatLevel;
    }

    public void LockTarget(bool flag)
    {
        holeLocked = flag;
    }

    public bool CanLock()
    {
        return !holeLocked;
    }

    public virtual void ItemDie()
    {
    }

    /// <summary>
    /// 开始下坠
    /// </summary>
    /// <param name="layer"></param>
    /// <returns></returns>
    public virtual bool StartFallDown(int layer)
    {

        // A locked item does not fall and returns false, so the caller can tell that the fall did
        // not start.
        if (!unlocked)
        {
            return false;
        }
        // Physics is enabled only on the first call; later calls just set isFalling.
        if(posFrozen)
        {
            selfRig.useGravity = true;
            selfRig.isKinematic = false;
            posFrozen = false;

        }
        isFalling = true;
        return true;
    }

    /// <summary>
    /// stop fall down
    /// </summary>
    /// <param name="layer"></param>
    public virtual void StopFallDown(int layer)
    {
        // Only clears the flag; once enabled, gravity stays on.
        isFalling = false;
    }

    public string GetItemId()
    {
        return itemId;
    }
    
    // 获取是否能强制吸入
    public virtual bool GetItemIsHangUp()
    {
        return false;
    }

    public virtual bool CheckUnlock(string itemId)
    {
        return true;
    }

    public virtual void Kill()
    {
        // Unregistered before being destroyed or deactivated, so the manager counts it as eaten
        // and queues royale-revive items for revival.
        isDead = true;
        LevelItemManager.Instance.UnregisterElement(this);
        if (!reviveInRoyaleMode)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    #region equality compare support
    public bool Equals(object x, object y)
    {
        // Both arguments are cast with as, so a null or a non-ItemInfo argument leads to a
        // NullReferenceException.
        return (x as ItemInfo).guid == (y as ItemInfo).guid;
    }

    public int GetHashCode(object obj)
    {
        return (obj as ItemInfo).guid.GetHashCode();
    }

    /// <summary>
    /// The typed comparer methods compare the same captured IDs.
    /// </summary>
    public bool Equals(ItemInfo x, ItemInfo y)
    {
        return x.guid == y.guid;
    }

    public int GetHashCode(ItemInfo obj)
    {
        return obj.guid.GetHashCode();
    }

    /// <summary>
    /// IEquatable CoustomCheck
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Equals(ItemInfo other)
    {
        return guid == other.guid;
    }

    [ContextMenu("InitItemRefrence")]
    public void InitItemRefrenceInEditor()
    {
        adsorbedItem = GetComponent<AdsorbedItem>();
    }
    #endregion
}

/*
 * Shared AI targeting and movement for computer-controlled holes, built on PlayerController.
 * Subclasses drive it from their update loop. They pick items with FindClosestTarget or
 * FindFurthestTarget, which scan LevelItemManager's element list and mark the pick with
 * lockedOwner, then move toward it through SetDirection, which also detects arrival. After
 * arrival, UpdateWaitTimer waits up to maxWaitTime; if the robot is still waiting, it raises the
 * item's robotRequireSize and forces a new target choice. Positions are kept inside the square of
 * half-width Edge, and the robot registers with EnemyPositionMonitor so it can show or hide its
 * name canvases.
 */
using System.Collections;
using System.Collections.Generic;
using Dravetix.ColorRoad;
using UnityEngine;
using UnityEngine.UI;

public class BaseRobot : PlayerController, IPositionMonitorTarget
{
    /// <summary>
    /// Half-width of the square play area robots may move in.
    /// </summary>
    public static readonly float Edge = 142f;
    
    /// <summary>
    /// Seconds between ItemDie and the ItemRevive call made by DelayRevive.
    /// </summary>
    private const float RespawnTime = 6f;
    public GameObject[] iconBg;

    public GameObject[] iconStar;

    public Text enemyNameText;

    public Canvas canvas;

    public float holeCloseDistance = 5f;
    public float maxWaitTime = 1f;

    protected float changeTargetTimer;
    protected Transform target;
    protected Transform farTarget;
    protected IEatableTarget closeEatableTarget;
    protected bool reachTarget;

    private List<Canvas> enemyCanvasList;

    private float waitTimer;

    /// <summary>
    /// Shows one random star icon and one random background, then hides every Canvas under the
    /// robot until ChangeVisibleState turns them on. Both icon arrays need at least one entry for
    /// the indexing to succeed.
    /// </summary>
    private void InitFollowItem()
    {
        enemyNameText.text = playerName;
        iconStar[Random.Range(0, iconStar.Length)].SetActive(true);
        iconBg[Random.Range(0, iconBg.Length)].SetActive(true);

        enemyCanvasList = new List<Canvas>();
        GetComponentsInChildren(enemyCanvasList);
        foreach (Canvas c in enemyCanvasList)
            c.gameObject.SetActive(false);
    }

    private IEnumerator DelayRevive()
    {
        yield return new WaitForSeconds(RespawnTime);
        ItemRevive();
    }

    /// <summary>
    /// Runs only after SetDirection has flagged arrival. Example: with maxWaitTime 1 it gives up
    /// about one second after reaching the item. An ItemInfo target then has robotRequireSize
    /// raised by one, and changeTargetTimer is zeroed so the caller's timeout check drops the
    /// current target.
    /// </summary>
    protected void UpdateWaitTimer()
    {
        if (!reachTarget)
            return;

        waitTimer += Time.deltaTime;
        if (waitTimer > maxWaitTime)
        {
            if (closeEatableTarget != null && closeEatableTarget is ItemInfo)
            {
                (closeEatableTarget as ItemInfo).robotRequireSize++;

            }

            reachTarget = false;
            changeTargetTimer = 0;
        }
    }

    /// <summary>
    /// Resets the robot to level 1 and derives scale, collider and speed from that level's hole
    /// data. The pipe uses 0.67 of the hole picture's scale. Example: HoleScale 1.5 with
    /// originalHoleSize 2 gives holeSize 3, which also becomes the collider radius.
    /// </summary>
    protected override void InitilizeLevelInfo()
    {
        currentLevel = 1;
        expImage.fillAmount = 0;
        levelUpEffect.Stop();
        holeItemData = GameDataSet.Instance.GetHoleData(currentLevel, levelMode);
        blackHolePic.transform.localScale = holeItemData.HoleScale * Vector3.one;
        pipe.transform.localScale = blackHolePic.transform.localScale * .67f;
        holeSize = originalHoleSize * holeItemData.HoleScale;
        holeCollider.radius = holeSize;
        moveSpeed = holeItemData.MoveSpeed;
    }

    /// <summary>
    /// Doubles as arrival detection. A step shorter than 0.01 units (squared length 0.0001) means
    /// the target is reached, so facing stays as it is and the wait timer starts. Calls made while
    /// waiting are ignored until the flag is cleared.
    /// </summary>
    protected void SetDirection(Vector3 dir)
    {
        if (reachTarget) //wait hit checking
            return;

        if (dir.sqrMagnitude < 0.0001f)
        {
            reachTarget = true;
            waitTimer = 0;
            return;
        }

        // The direction flag faces opposite to the movement.
        directionFlag.transform.forward = -dir;
        transform.forward = dir;
    }

    protected override void OnStart()
    {
        base.OnStart();
        isPlayer = false;
        InitFollowItem();
        EnemyPositionMonitor.Instance.AddTarget(this);
    }

    #region goto furthest target

    /// <summary>
    /// Call once per frame. The first call picks a target and gives it five seconds. Later calls
    /// step toward it at moveSpeed, keep the current height and clamp to the play square, then drop
    /// the target once the five seconds pass so the next call searches again.
    /// </summary>
    protected void GoToFurthestTarget()
    {
        if (farTarget == null)
        {
            farTarget = FindFurthestTarget();
            if (farTarget)
                changeTargetTimer = Time.time + 5;
        }
        else
        {
            Vector3 newPos = Vector3.MoveTowards(transform.position, farTarget.position, Time.deltaTime * moveSpeed);
            Vector3 currentPos = transform.position;
            newPos.y = currentPos.y;
            SetDirection(newPos - currentPos);

            newPos.x = Mathf.Clamp(newPos.x, -Edge, Edge);
            newPos.z = Mathf.Clamp(newPos.z, -Edge, Edge);
            transform.position = newPos;

            if (changeTargetTimer - Time.time < 0)
            {
                farTarget = null;
            }
        }
    }

    /// <summary>
    /// Picks the eligible item that is farthest away by squared distance. An eligible item is
    /// alive, unlocked, not hole-locked, needs no more than currentLevel, and sits no more than 2
    /// units above the robot. On a tie the earlier item wins. The winner's lockedOwner becomes this
    /// robot, and the method returns null if nothing qualifies.
    /// </summary>
    protected Transform FindFurthestTarget()
    {
        var items = LevelItemManager.Instance.elementContainer;
        ItemInfo targetItem = null;
        float distanceMax = float.MinValue;

        int count = items.Count;
        Vector3 currentPos = transform.position;
        for (int i = 0; i < count; i++)
        {
            var item = items[i];
            if (item.isDead)
                continue;

            if (!item.unlocked)
                continue;

            if (item.holeLocked)
                continue;

            if (item.robotRequireSize > currentLevel)
            {
                continue;
            }

            Transform itemTransform = item.transform;
            Vector3 itemPos = itemTransform.position;
            if (itemPos.y - transform.position.y > 2)
            {
                continue;
            }

            float distance = (itemPos - currentPos).sqrMagnitude;
            if (distance <= distanceMax)
                continue;

            targetItem = item;
            distanceMax = distance;
        }

        if (targetItem != null)
        {
            targetItem.lockedOwner = this;
            return targetItem.transform;
        }
        return null;
    }
    #endregion
    #region  closest target

    /// <summary>
    /// Accepts items whose robotRequireSize lies between currentLevel − 3 and currentLevel, for
    /// example 2 to 5 at level 5. The scan stops at the first item within 5 units (squared 25), so
    /// the result is the nearest item seen so far. The pick becomes closeEatableTarget and is
    /// locked with LockTarget(true), which ReleaseCloseTarget undoes.
    /// </summary>
    protected virtual Transform FindClosestTarget()
    {
        var items = LevelItemManager.Instance.elementContainer;
        ItemInfo targetItem = null;
        float distanceMin = float.MaxValue;

        int count = items.Count;
        Vector3 currentPos = transform.position;
        for (int i = 0; i < count; i++)
        {
            var item = items[i];
            if (item.isDead)
                continue;

            if (!item.unlocked)
                continue;

            if (item.holeLocked)
                continue;

            if (item.robotRequireSize > currentLevel || item.robotRequireSize < currentLevel - 3)
            {
                continue;
            }

            Transform itemTransform = item.transform;

            float distance = (itemTransform.position - currentPos).sqrMagnitude;
            if (distance > distanceMin)
                continue;

            targetItem = item;
            distanceMin = distance;

            if (distance < 25)
                break;
        }

        if (targetItem != null)
        {
            closeEatableTarget = targetItem;

            closeEatableTarget.LockTarget(true);
            targetItem.lockedOwner = this;
            return targetItem.transform;
        }

        return null;
    }

    /// <summary>
    /// Clears the arrival flag even when there is no close target, then unlocks and forgets the
    /// target if there is one.
    /// </summary>
    protected virtual void ReleaseCloseTarget()
    {
        reachTarget = false;

        if (closeEatableTarget == null)
            return;

        closeEatableTarget.LockTarget(false);
        closeEatableTarget = null;
    }
    #endregion
    
    /// <summary>
    /// True when any other hole with a higher item level lies within holeCloseDistance hole radii.
    /// Example: holeCloseDistance 5 with holeSize 2 gives a 10-unit range, compared as 100 against
    /// the squared distance.
    /// </summary>
    protected bool AreHoleAround()
    {
        var holes = LevelItemManager.Instance.holesContainer;
        PlayerController targetHole = null;
        float distanceMin = float.MaxValue;

        float distance = holeCloseDistance * holeCloseDistance * holeSize * holeSize;
        foreach (var hole in holes)
        {
            if (hole == null)
                continue;

            if (hole == this)
                continue;

            if (hole.GetItemLevel() <= currentLevel)
                continue;

            float tempDistance = (hole.transform.position - transform.position).sqrMagnitude;
            if (tempDistance > distance)
                continue;

            if (tempDistance > distanceMin)
                continue;

            targetHole = hole;
            distanceMin = tempDistance;
        }

        return targetHole != null;
    }

    #region utilities

    /// <summary>
    /// Clamps at most one axis per call, checking x before z, and returns true when it clamps.
    /// BattleRoyaleRobot treats true as the signal to drop its target.
    /// </summary>
    protected bool ClampEdge(ref Vector3 position)
    {
        if (position.x < -Edge)
        {
            position.x = -Edge;
            return true;
        }

        if (position.x > Edge)
        {
            position.x = Edge;
            return true;
        }

        if (position.z < -Edge)
        {
            position.z = -Edge;
            return true;
        }

        if (position.z > Edge)
        {
            position.z = Edge;
            return true;
        }

        return false;
    }

    // 在robot范围内
    public static bool InRobotRange(Vector3 position)
    {
        // Strict comparisons, so a point exactly on an edge counts as outside.
        return position.x < Edge && position.x > -Edge && position.z > -Edge && position.z < Edge;
    }

    /// <summary>
    /// Loads the named prefab from Resources under BlackHoles/BlackHole and attaches it to
    /// avatarObj at the local origin with unit scale.
    /// </summary>
    public void InstantiateBlackHoleAvatar(string assetName)
    {
        var assetGo = Resources.Load<GameObject>("BlackHoles/BlackHole/" + assetName);
        var detailInstance = Instantiate(assetGo);
        detailInstance.transform.SetParent(avatarObj.transform);
        detailInstance.transform.localPosition = Vector3.zero;
        detailInstance.transform.localScale = Vector3.one;
    }
    #endregion
    
    /// <summary>
    /// Schedules ItemRevive after RespawnTime. An override that skips this base call gets no
    /// revive.
    /// </summary>
    public override void ItemDie()
    {
        base.ItemDie();
        StartCoroutine(DelayRevive());
    }

    /// <summary>
    /// Clears the current target if it matches; otherwise clears the far target if that matches.
    /// </summary>
    public void ForceCancelTaget(Transform current)
    {
        if (current == target)
        {
            target = null;
        }
        else if (current == farTarget)
        {
            farTarget = null;
        }
    }

    /// <summary>
    /// Starts false to match the canvases hidden by InitFollowItem, so the first call with true
    /// shows them.
    /// </summary>
    private bool inScreenFlag;

    public void ChangeVisibleState(bool flag)
    {
        if (inScreenFlag == flag) return;
        inScreenFlag = flag;

        foreach (var c in enemyCanvasList)
        {
            c.gameObject.SetActive(flag);
        }
    }

    public PositionMonitorTargetType MonitorType
    {
        get
        {
            return PositionMonitorTargetType.Enemy;
        }
    }
}

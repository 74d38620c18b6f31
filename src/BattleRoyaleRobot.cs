/*
 * Battle-royale robot AI that, each frame, chases a smaller hole, chases an item, or picks a new
 * goal. Hole targets come from SetTargetHole, which waits a random attackLockRange delay and then
 * searches within a range that grows with the view model's attack weight; otherwise BaseRobot's
 * item searches apply. The static nbTargetPlayer counts robots currently chasing a player: it goes
 * up when one is picked and down whenever such a chase ends, and at 2 or more new searches stop
 * favouring players. A dead robot unregisters itself and is destroyed instead of reviving.
 */
using UnityEngine;
using Dravetix.ColorRoad;

public class BattleRoyaleRobot : BaseRobot
{
    /// <summary>
    /// Shared by every instance, so each increment needs a matching decrement when the chase ends.
    /// </summary>
    public static int nbTargetPlayer = 0;

    public Vector2 targetLockRange;
    public Vector2 attackLockRange;
    public Vector2 changeTargetRange;
    public Vector2 minDistance;
    public Vector2 maxDistance;

    float attackTimer;
    PlayerController targetHole;
    
    bool firstTarget = true;

    [Range(0, 1)]
    public float closeTargetWeight = 1;

    protected override void OnUpdate()
    {
        UpdateWaitTimer();

        if (isDead)
        {
            // A dead robot gives up its chase and its share of the player-chase count.
            if (targetHole != null && targetHole.isPlayer)
                nbTargetPlayer--;
            targetHole = null;
        }

        if (targetHole != null)
        {
            target = null;
            // Drops the hole once it has died or grown to at least this robot's size.
            if (targetHole.IsDead || targetHole.HoleSize >= holeSize)
            {
                if (targetHole.isPlayer)
                    nbTargetPlayer--;
                targetHole = null;

            }
            else
            {
                Vector3 newPos = Vector3.MoveTowards(transform.position, targetHole.transform.position, Time.deltaTime * moveSpeed);
                newPos.y = transform.position.y;
                SetDirection(newPos - transform.position);

                // The chase also ends on hitting the play edge, on timeout, or on landing exactly
                // on the hole's position.
                if (ClampEdge(ref newPos) || changeTargetTimer - Time.time < 0 || transform.position == targetHole.transform.position)
                {
                    if (targetHole.isPlayer)
                        nbTargetPlayer--;
                    targetHole = null;
                    reachTarget = false;
                }
                transform.position = newPos;
            }
        }
        else if (target != null)
        {
            Vector3 newPos = Vector3.MoveTowards(transform.position, target.position, Time.deltaTime * moveSpeed);
            newPos.y = transform.position.y;
            SetDirection(newPos - transform.position);

            // An item chase also ends if the item is deactivated. ReleaseCloseTarget unlocks the
            // item for others.
            if (ClampEdge(ref newPos) || changeTargetTimer - Time.time < 0 || transform.position == target.position || !target.gameObject.activeInHierarchy)
            {
                ReleaseCloseTarget();
                target = null;
            }
            transform.position = newPos;
        }
        else
        {
            SetTargetHole();

            if (targetHole != null)
            {
                target = null;
                return;
            }

            // The first search always goes for the closest item; after that, closest is chosen
            // with probability closeTargetWeight and furthest otherwise.
            if (firstTarget || Random.Range(0f, 1f) < closeTargetWeight)
            {
                target = FindClosestTarget();
            }
            else
            {
                target = FindFurthestTarget();
            }

            firstTarget = false;
            if (target != null)
            {
                changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
            }
        }



    }

    /// <summary>
    /// Unlike the base version, there is no lower bound on robotRequireSize and inactive items are
    /// skipped. It keeps the same early stop within 5 units.
    /// </summary>
    protected override Transform FindClosestTarget()
    {
        var items = LevelItemManager.Instance.elementContainer;
        ItemInfo targetItem = null;
        float distanceMin = float.MaxValue;

        int count = items.Count;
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

            if (!item.gameObject.activeInHierarchy)
                continue;

            float distance = (item.transform.position - transform.position).sqrMagnitude;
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
        }

        return targetItem != null ? targetItem.transform : null;
    }

    /// <summary>
    /// Two-phase timer: when attackTimer is 0, a call arms it with a random delay and leaves
    /// targetHole null; the first call after the delay resets it and searches. At attack weight 0
    /// the squared range is 200 to 500 (about 14 to 22 units), and at weight 1 it is 20000 to
    /// 5000000. A player target gets a chase time from 5 s at weight 0 up to 30 s at weight 1.
    /// </summary>
    void SetTargetHole()
    {
        if (targetHole != null && targetHole.isPlayer)
            nbTargetPlayer--;

        targetHole = null;

        float attackWeight = BattleRoyaleViewModel.Instance.GetCurrentAttackWeight();

        if (attackTimer == 0)
        {
            attackTimer = Time.time + Random.Range(attackLockRange.x, attackLockRange.y);
        }
        else if (attackTimer - Time.time < 0)
        {
            attackTimer = 0;
            float distanceMin = Mathf.Lerp(200, 20000, attackWeight);
            float distanceMax = Mathf.Lerp(500, 5000000, attackWeight);
            {
                // Players are favoured with probability 1 − attackWeight, so preference fades as
                // the match goes on.
                targetHole = FindClosestHole(Random.Range(0f, 1f) > attackWeight, Random.Range(distanceMin, distanceMax));
                if (targetHole != null && targetHole.isPlayer)
                {
                    nbTargetPlayer++;
                    changeTargetTimer = Time.time + Mathf.Lerp(5, 30, attackWeight);
                }
                else
                {
                    changeTargetTimer = Time.time + Random.Range(changeTargetRange.x, changeTargetRange.y);
                }
            }
        }
    }

    /// <summary>
    /// Finds the nearest living hole smaller than this one within squared distance distanceMax.
    /// With player priority, the scan stops at the first player that is the closest so far. With
    /// the default distanceMax of 0, only a hole at the exact same position could match.
    /// </summary>
    PlayerController FindClosestHole(bool targetPlayersPriorty = false, float distanceMax = 0)
    {
        var holes = LevelItemManager.Instance.holesContainer;
        if (nbTargetPlayer >= 2)
            targetPlayersPriorty = false;

        PlayerController targetHole = null;
        float distanceMin = float.MaxValue;

        foreach (var hole in holes)
        {
            if (hole == null || hole == this)
                continue;

            if (hole.HoleSize >= holeSize)
                continue;

            if (hole.IsDead)
                continue;

            float tempDistance = (hole.transform.position - transform.position).sqrMagnitude;
            if (tempDistance > distanceMax)
                continue;

            if (tempDistance >= distanceMin)
                continue;

            distanceMin = tempDistance;
            targetHole = hole;

            if (targetPlayersPriorty && hole.isPlayer)
                break;
        }

        return targetHole;
    }

    /// <summary>
    /// Replaces the base death handling without calling it, so no revive is scheduled. The robot
    /// leaves the hole list and the position monitor before being destroyed.
    /// </summary>
    public override void ItemDie()
    {
        LevelItemManager.Instance.UnregisterHole(this);
        EnemyPositionMonitor.Instance.RemoveTarget(this);
        Destroy(gameObject);
    }
}

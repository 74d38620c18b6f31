/*
 * Runs a robot hole's AI. Each frame it follows one branch in priority order: when dead it drifts
 * toward far items, otherwise it chases a smaller hole, then follows its item target, and
 * otherwise it picks something new. A hole search is gated by attackTimer, a cooldown drawn from
 * the configured ranges. changeTargetTimer limits how long any one hole or item is followed.
 * attackOver, rolled once at start, only changes the fallback when no hole is found: the closest
 * item is always taken instead of a weighted close-or-far pick. Every step uses MoveTowards at
 * moveSpeed, keeps the current height and is clamped to the map edge.
 */
using UnityEngine;

public class HardRobot : BaseRobot
{
    /// <summary>
    /// Min and max seconds (x, y) for how long an item or hole is followed, and for several of the
    /// cooldowns below.
    /// </summary>
    public Vector2 targetLockRange;
    /// <summary>
    /// Min and max seconds of hole-search cooldown after the chased hole dies.
    /// </summary>
    public Vector2 attackLockRange;

    /// <summary>
    /// Min and max seconds of cooldown after abandoning a chase on the player's hole, and after
    /// every new hole lock.
    /// </summary>
    public Vector2 lockPlayerRange;

    /// <summary>
    /// Chance of taking the closest rather than the furthest item in a fresh pick when attackOver
    /// is false.
    /// </summary>
    [Range(0, 1)]
    public float closeTargetWeight;
    /// <summary>
    /// Chance that attackOver comes out false at start; e.g. 0.3 leaves about 70% of robots always
    /// taking the closest item.
    /// </summary>
    [Range(0, 1)]
    public float attackWeight;

    /// <summary>
    /// Time.time after which a new hole search is allowed; it starts at 0, so the first search can
    /// run at once.
    /// </summary>
    float attackTimer;

    /// <summary>
    /// Set while fleeing to a far item because other holes are near, so the flee check does not
    /// retarget every frame.
    /// </summary>
    bool runAway;
    bool attackOver;

    PlayerController targetHole;

    protected override void OnStart()
    {
        base.OnStart();
        attackOver = Random.Range(0f, 1f) > attackWeight;
    }

    protected override void OnUpdate()
    {
        UpdateWaitTimer();
        // A dead robot drops its item target and only drifts toward a far target until it is alive
        // again.
        if(isDead)
        {
            target = null;
        }
        if (isDead)
        {
            if (farTarget == null)
            {
                farTarget = FindFurthestTarget();
                if (farTarget != null)
                {
                    // The far target is kept for a random targetLockRange time, e.g. range (2, 5)
                    // gives 2 to 5 seconds.
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
            }
            if (farTarget)
            {
                var movePosition = Vector3.MoveTowards(transform.position, farTarget.position, Time.deltaTime * moveSpeed);
                var last = transform.position;
                movePosition.y = last.y;
                SetDirection(movePosition - last);
                // 移动结果Clamp在地图边缘以内  
                movePosition.x = Mathf.Clamp(movePosition.x, -Edge, Edge);
                movePosition.z = Mathf.Clamp(movePosition.z, -Edge, Edge);

                // The direction was set from the unclamped step, so facing still points at the
                // target when the position is held at ±Edge.
                transform.position = movePosition;

                // Dropped when its lock time runs out or the item is deactivated, so the next
                // frame picks a new one.
                if (changeTargetTimer - Time.time < 0.0f || !farTarget.gameObject.activeInHierarchy)
                {
                    farTarget = null;

                }
            }
            // A dead robot skips all the chasing logic below.
            return;
        }

        // A hole chase takes priority over any item target.
        if(targetHole != null)
        {
            if(targetHole.IsDead)
            {
                targetHole = null;
                // A dead prey starts an attackLockRange cooldown before another hole may be
                // sought.
                attackTimer = Time.time + Random.Range(attackLockRange.x, attackLockRange.y);
            }
            else if(targetHole.GetItemLevel() < currentLevel)
            {
                // Only holes below this robot's level are chased, and each frame steps toward the
                // hole's current position.
                var movePosition = Vector3.MoveTowards(transform.position, targetHole.transform.position, Time.deltaTime * moveSpeed);
                var last = transform.position;
                movePosition.y = last.y;
                SetDirection(movePosition - last);
                // The chase ends when the step hits the map edge or the lock time runs out; the
                // cooldown uses lockPlayerRange for the player's hole and targetLockRange
                // otherwise.
                if (ClampEdge(ref movePosition) || changeTargetTimer - Time.time < 0.0f )
                {
                    if(targetHole.isPlayer)
                    {
                        attackTimer = Time.time + Random.Range(lockPlayerRange.x, lockPlayerRange.y);
                    }
                    else
                    {
                        attackTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                    }
                    targetHole = null;
                }
                // The clamped position is still applied on the frame the chase ends.
                transform.position = movePosition;
            }
            else
            {
                // A prey that has grown to this robot's level or above is abandoned, with a
                // targetLockRange cooldown.
                targetHole = null;
                attackTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
            }
            return;
        }

        // Item chase: the target is followed until the map edge, the lock timeout or deactivation
        // releases it.
        if (target != null)
        {
            var movePosition = Vector3.MoveTowards(transform.position, target.position, Time.deltaTime * moveSpeed);
            var last = transform.position;
            movePosition.y = last.y;
            SetDirection(movePosition - last);
            // Releasing through ReleaseCloseTarget frees the item's lock, and it also ends any
            // flight in progress.
            if (ClampEdge(ref movePosition) || changeTargetTimer - Time.time < 0.0f || !target.gameObject.activeInHierarchy)
            {
                target = null;
                ReleaseCloseTarget();
                if (runAway)
                {
                    runAway = false;
                }
            }
            transform.position = movePosition;
            // When other holes are near and it is not already fleeing, it switches to the furthest
            // item and sets runAway, so this happens once per flight.
            if(AreHoleAround() && !runAway)
            {
                target = FindFurthestTarget();
                if (target != null)
                {
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                    runAway = true;
                }
            }
            return;
        }

        // Holes are only searched for once the attack cooldown has passed.
        if (attackTimer - Time.time < 0.0f)
        {
            targetHole = FindClosestHole();
        }

        if(targetHole != null)
        {
            // For a hole that is not a BaseRobot, a nearer item wins: when the closest item is
            // nearer by squared distance, the hole is dropped and that item becomes the target.
            if(!(targetHole is BaseRobot))
            {
                var closestItem = FindClosestTarget();
                if(closestItem)
                {
                    if ((closestItem.position - transform.position).sqrMagnitude < (targetHole.transform.position - transform.position).sqrMagnitude)
                    {
                        targetHole = null;
                        target = closestItem;
                    }
                }
            }
            // Cooldown reset whether or not the hole was swapped for an item; the lock timer
            // holds the chase or the item.
            attackTimer = Time.time + Random.Range(lockPlayerRange.x, lockPlayerRange.y);
            changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
            return;
        }

        // An attackOver robot always takes the closest item, which also pushes back the next hole
        // search by a targetLockRange time.
        if (attackOver)
        {
            target = FindClosestTarget();
            if (target != null)
            {
                attackTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
            }
            return;
        }

        // Weighted choice, e.g. closeTargetWeight 0.7 picks the closest item about 70% of the time
        // and the furthest otherwise.
        var random = Random.Range(0f, 1f);
        if (random < closeTargetWeight)
        {
            target = FindClosestTarget();
            if (target != null)
            {
                changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
            }
        }
        else
        {
            target = FindFurthestTarget();
            if (target != null)
            {
                changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
            }
        }

    }

    /// <summary>
    /// Scans the registered holes for the nearest living one, other than this robot, whose level is
    /// below currentLevel and which lies within 20 units; returns null when none qualifies.
    /// </summary>
    private PlayerController FindClosestHole()
    {
        var containter = LevelItemManager.Instance.holesContainer;
        float closestDistanceSqr = float.MaxValue;
        PlayerController bestTarget = null;
        foreach (var hole in containter)
        {
            if (hole == null)
            {
                continue;
            }
            if (hole == this)
            {
                continue;
            }
            if (hole.GetItemLevel() >= currentLevel)
            {
                continue;
            }
            if(hole.IsDead)
            {
                continue;
            }

            var directionToTarget = hole.transform.position - transform.position;

            var dSqrToTarget = directionToTarget.sqrMagnitude;

            // Distances stay squared, so no square roots are needed, and anything no nearer than
            // the current best is rejected first.
            if (dSqrToTarget >= closestDistanceSqr)
            {
                continue;
            }

            // Holes beyond 20 units (400 squared) are ignored.
            if(dSqrToTarget > 20f * 20f)
            {
                continue;
            }

            closestDistanceSqr = dSqrToTarget;
            bestTarget = hole;
        }

        return bestTarget;
    }
}

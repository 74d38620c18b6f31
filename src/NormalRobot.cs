/*
 * Runs a simpler robot AI that only chases items. When dead it heads to a far target. Otherwise it
 * follows its current item until the lock time, the map edge or deactivation ends it, flees once
 * to a far item when other holes are near, and then picks a new item. attackOver, rolled once from
 * attackWeight, makes it always choose the closest item instead of a fifty-fifty close-or-far
 * pick.
 */
using UnityEngine;

public class NormalRobot : BaseRobot
{

    public Vector2 targetLockRange;

    [Range(0,1)]
    public float attackWeight;

    bool runAway;
    bool attackOver;

    protected override void OnStart()
    {
        base.OnStart();
        // e.g. attackWeight 0.8 leaves attackOver true for about 20% of robots.
        attackOver = Random.Range(0f, 1f) > attackWeight;
    }

    protected override void OnUpdate()
    {
        UpdateWaitTimer();
        if (isDead)
        {
            GoToFurthestTarget();
            return;
        }

        if (target != null)
        {
            var movePosition = Vector3.MoveTowards(transform.position, target.position, Time.deltaTime * moveSpeed);
            var last = transform.position;
            movePosition.y = last.y;
            SetDirection(movePosition - last);

            if (ClampEdge(ref movePosition) || changeTargetTimer - Time.time < 0.0f || !target.gameObject.activeInHierarchy)
            {
                target = null;
                ReleaseCloseTarget();//remove lock
                if (runAway)
                {
                    runAway = false;
                }
            }
            transform.position = movePosition;

            // runAway limits fleeing to once per target; it is reset when that target is dropped.
            if (AreHoleAround() && !runAway)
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

        if(attackOver)
        {
            target = FindClosestTarget();
        }
        else
        {
            var random = Random.Range(0f, 1f);
            if(random < 0.5f)
            {
                target = FindClosestTarget();
            }
            else
            {
                target = FindFurthestTarget();
            }
        }
        // Every new target gets a fresh lock time within targetLockRange.
        if (target != null)
        {
            changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
        }
    }
}

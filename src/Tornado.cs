/*
 * A hole controlled by code that wanders the map. It starts at startLevel and moves at
 * tornadoSpeed in a random horizontal direction for a random time within moveDuration. It reverses
 * when it leaves the ±142 square and destroys itself when lifeTime runs out. It registers with
 * EnemyPositionMonitor as a Tornado target on start and unregisters when it dies or is destroyed.
 * ExpUp grows it level by level from the hole data table.
 */
using UnityEngine;
using Dravetix.ColorRoad;
using UnityEngine.UI;

public class Tornado : PlayerController, IPositionMonitorTarget
{
    /// <summary>
    /// x and y are the minimum and maximum number of seconds between direction changes.
    /// </summary>
    public Vector2 moveDuration;
    public float tornadoSpeed;
    public float lifeTime;
    /// <summary>
    /// The starting level used for the first hole data lookup.
    /// </summary>
    internal int startLevel;

    public PositionMonitorTargetType MonitorType
    {
        get
        {
            return PositionMonitorTargetType.Tornado;
        }
    }

    float timer;

    float currentDuration;

    Vector3 currentDirection;
    protected override void InitilizeLevelInfo()
    {
        currentLevel = startLevel;
        isPlayer = false;
        holeItemData = GameDataSet.Instance.GetHoleData(currentLevel, levelMode);

        transform.localScale = Vector3.one * holeItemData.HoleScale;

        holeSize = originalHoleSize * holeItemData.HoleScale;

        moveSpeed = tornadoSpeed;

        currentDuration = Random.Range(moveDuration.x, moveDuration.y);

        // A random point on the unit sphere with y set to zero gives a horizontal direction whose
        // length varies between 0 and 1. The real speed therefore ranges from near zero up to
        // moveSpeed.
        currentDirection = Random.onUnitSphere;
        currentDirection.y = 0;
        playerName = "龙卷风";
    }

    protected override void OnStart()
    {
        EnemyPositionMonitor.Instance.AddTarget(this);
    }

    protected override void OnUpdate()
    {
        // Stays still until RoundTimer ends the ready phase and sets IsReady.
        if (!GameMenuViewModel.Instance.IsReady)
            return;

        timer += Time.deltaTime;
        lifeTime -= Time.deltaTime;

        // Destroy takes effect at the end of the frame, so the movement below still runs this
        // frame.
        if (lifeTime < 0)
        {
            Destroy(this.gameObject);
        }

        transform.position += currentDirection *moveSpeed * Time.deltaTime;

        var position = transform.position;
        // Past 142 on x or z, the direction reverses and the wander timer restarts.
        if(Mathf.Abs(position.x) > 142 || Mathf.Abs(position.z) > 142)
        {
            currentDirection = -currentDirection;
            timer = 0;
        }
        else if (timer > currentDuration)
        {
            timer = 0;
            currentDuration = Random.Range(moveDuration.x, moveDuration.y);
            currentDirection = Random.onUnitSphere;
            currentDirection.y = 0;
        }
    }

    public void OnDestroy()
    {
        if(EnemyPositionMonitor.Instance != null)
        {
            EnemyPositionMonitor.Instance.RemoveTarget(this);
        }
    }

    public override void ItemDie()
    {
        foreach (var collider in colliderComponentsInThisObject)
        {
            collider.enabled = false;
        }
        // With colliders off and scale at zero, the dead tornado stays in the scene but cannot
        // interact or be seen.
        transform.localScale = Vector3.zero;
        isDead = true;
        deadTimer = 0;
        holeLocked = false;
        EnemyPositionMonitor.Instance.RemoveTarget(this);
    }

    public override void ExpUp(int exp)
    {
        // Exp is added only while the data has a next level. At the top level, exp is ignored.
        int newLevel = currentLevel + 1;
        var newHoleData = GameDataSet.Instance.GetHoleData(newLevel, levelMode);
        if (newHoleData == null)
            return;

        blackHoleCurrentExp += exp;
        // The threshold is the current level's ExpData. Exp keeps adding up and is not reduced on
        // a level up, and levelInitExp records the threshold just passed. Each call gains at most
        // one level.
        if (blackHoleCurrentExp >= holeItemData.ExpData)
        {
            currentLevel++;
            transform.localScale = Vector3.one * newHoleData.HoleScale;

            holeSize = originalHoleSize * newHoleData.HoleScale;

            // Speed comes from the new level's data, and overrides tornadoSpeed.
            moveSpeed = newHoleData.MoveSpeed;
            levelInitExp = holeItemData.ExpData;

            holeItemData = newHoleData;
        }
    }

    public void ChangeVisibleState( bool flag)
    {

    }
}

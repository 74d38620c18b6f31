/*
 * Drives a computer-controlled hole each frame through a small state machine. A dead hole wanders
 * until deadTime and then revives. A hole with no target wanders in one random direction for
 * noTargetTime and then searches again. Hole targets are chased in three-second bursts while
 * isFollow is set, while other targets are chased directly until initTime runs out. Trigger
 * handlers collect tagged colliders in the search area, and GetNewTarget turns them into targets
 * below currentLevel, preferring the nearest live hole over any item. isNoTarget, isFollow and the
 * three timers carry the state between these paths, and each path resets them when it hands off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : PlayerController, IPositionMonitorTarget
{
    //Enemy移动范围
    public bool isNoTarget;
    public int levelUpScore;
    public float leftEdge;
    public float rightEdge;
    public float topEdge;
    public float bottomEdge;
    public float initTime;       //以防flag现出现没消失过
    public float noTargetTime;   //随机运动的时间
    public SphereCollider searchRange;
    public float searchRangeRadius;
    public float searchTime;    //敌人每次尝试查找的时间
    //0: bg1; 1: bg2; 2: bg3; 3: bg4; 4: bg5
    public GameObject[] iconBg;
    public GameObject[] iconStar;   //1-3颗星
    public Text enemyNameText;
    public Collider selfCollider;
    public Canvas canvas;
    private float searchTimer;
    private bool isFollow;  //判断敌人是否为追踪状态
    private float followTimer;
    private float initTimer;
    /// <summary>
    /// Radius captured in OnStart; UpdateSearchRange sets the collider back to it after each random
    /// wander.
    /// </summary>
    private float previousSearchRangeRadius;

    private Vector3 enemyRandomDirection;
    private Vector3 enemyFollowDirection;

    private Vector3 enemyDirection;
    private Vector3 targetPosition;

    /// <summary>
    /// Entries are dropped only once their collider is destroyed, in UpdatePositionsList.
    /// </summary>
    private List<Collider> itemsCollider;
    /// <summary>
    /// Kept across searches and pruned by UpdateEatableList before each new target choice.
    /// </summary>
    private List<IItemsDataInfo> eatableTargets;
    private List<IHole> holeTargets;
    private Vector3 previousPosition;

    private float speedNow;
    private IItemsDataInfo targetItem;
    private float randomDirectionTimer; // 随机方向的存活周期
    
    protected override void OnStart()
    {
        itemsCollider = new List<Collider>();
        eatableTargets = new List<IItemsDataInfo>();
        holeTargets = new List<IHole>();

        // These assignments replace any inspector values for searchTime and noTargetTime.
        searchTime = 5f;
        searchTimer = 0f;
        isNoTarget = true;  
        randomDirectionTimer = 0f;
        noTargetTime = 3f;

        deadTimer = 0f;
        speedNow = moveSpeed;
        previousSearchRangeRadius = searchRange.radius;
        InitFollowItem();
        canvas.worldCamera = Camera.main;
    }

    protected override void OnUpdate()
    {
        //roundTimer.isStart默认false，程序一启动，roundTimer加载完成，roundTimer.isStart自动设置为true
        if (!roundTimer.isStart&&targetItem ==null)
        {
            // Before the round starts the enemy stays put and searches every frame until it has a
            // target.
            GetNewTarget();
            return;
        }

        if (roundTimer.isGameOver)
        {
            return;
        }

        if (isDead)
        {
            // Dying resets randomDirectionTimer, so the dead phase begins by picking a fresh
            // direction and then wanders for deadTime.
            MoveToRandomPosition(deadTime);
            deadTimer += Time.deltaTime;
            currentCamera.SetActive(false);

            if (deadTimer >= deadTime)
            {
                ItemRevive();
                currentCamera.SetActive(true);
            }

            if (Vector3.Distance(this.transform.position, blackHolePic.transform.position) > 20f)
            {
                // If the hole picture has drifted more than 20 units away, it snaps back to local
                // (0, 0.2, 0).
                blackHolePic.transform.localPosition = new Vector3(0, 0.2f, 0);
            }
            return;
        }

        if (isNoTarget)
        {
            // Restores the speed that HanleTriggerEnterItemArea may have set to 0.
            speedNow = moveSpeed;
            MoveToRandomPosition(noTargetTime);    
            return;
        }

        if(!isFollow)
        {
            MoveToUnrevivableItem();
            initTimer += Time.deltaTime;
            // initTimer caps how long a direct chase lasts; past initTime InitFlags drops the
            // target.
            if (initTimer > initTime)
            {
                InitFlags();
            }
           return;
        }

        // Hole targets are chased by MoveToBlackHole.
        if (targetItem is IHole)
        {
            MoveToBlackHole();
        }
        else
        {
            MoveToRevivableItem();
        }
        
    }
   
    public void HandleTriggerEnterSearchArea(Collider other)
    {
        //1. 如果物体不属于定义的注册范围，不做处理
        if (!Tag.CheckTag(other, targetTags)) return;

        //2. 如果物体已经存在于执行列表，未进入碰撞体
        if (itemsCollider.Contains(other)) return;
        
        itemsCollider.Add(other);
    }

    public void HanleTriggerEnterItemArea(Collider other)
    {
        //进入isNoTarget状态，将黑洞移动速度恢复为正常移动速度
        if (!other.CompareTag("Item")) return;

        var itemInfo = other.GetComponentInParent<IItemsDataInfo>();
        if (itemInfo == null) return;
        if (itemInfo.GetItemLevel() > currentLevel) return;

        if (!isNoTarget)
        {
            // A chasing enemy stops when an item at or below its level enters its item area. A
            // wandering one keeps moveSpeed.
            speedNow = 0;
        }
        else
        {
            speedNow = moveSpeed;
        }
    }

    public void HanleTriggerExitItemArea(Collider other)
    {
    }

    public override void ItemDie()
    {
        base.ItemDie();
        randomDirectionTimer = 0f;

    }

    //物体移动方向，按照初始化，直接移动，每一帧根据速度移动
    private void Move(Vector3 direction)
    {
        // The flag turns only when more than 0.3 units from targetPosition, so it does not spin
        // while on top of the target; it faces against the motion.
        if (Vector3.Distance(targetPosition, transform.position) >= 0.3f)
        {
            directionFlag.transform.forward = -direction;
        }
        // Each frame moves speedNow * deltaTime along the direction; at speed 10 and 60 fps that
        // is about 0.17 units.
        transform.position += direction * speedNow * Time.deltaTime;
    }

    private void MoveToRandomPosition(float duration)
    {
        // Three phases on one timer: at 0 pick a direction without moving; below duration move; at
        // or past duration reset, restore the search radius and search again. With duration 3 at
        // 60 fps that is about 180 moving frames.
        if (randomDirectionTimer == 0)
        {
            GetRandomDirection();
            randomDirectionTimer += Time.deltaTime;
        }
        else if (randomDirectionTimer < duration)
        {
            Move(enemyRandomDirection);
            randomDirectionTimer += Time.deltaTime;

        }
        else if (randomDirectionTimer >= duration)
        {
            randomDirectionTimer = 0;
            UpdateSearchRange();
            GetNewTarget();
        }
    }

    //物体运动
    private void MoveToRevivableItem()
    {
        // Casting to Object uses Unity's null check, so a destroyed target counts as null.
        if (targetItem as Object == null)
        {
            isNoTarget = true;
            MoveToRandomPosition(3f);
            isFollow = false;
            followTimer = 0f;
            return;
        }

        if (followTimer == 0)
        {
            followTimer += Time.deltaTime;
        }
        else if (followTimer < 3f)
        {
            targetPosition = targetItem.TargetPosition;
            targetPosition.y = transform.position.y;
            enemyFollowDirection = Vector3.Normalize(targetPosition - transform.position);
            Move(enemyFollowDirection);
            followTimer += Time.deltaTime;
        }
        else
        {
            // Clearing isFollow sends the next frames to MoveToUnrevivableItem with the same
            // target, which runs until initTime.
            followTimer = 0f;
            isFollow = false;
        }
    }

    private void MoveToUnrevivableItem()
    {
        // Goes straight at the target every frame, with no timer of its own; OnUpdate's initTimer
        // bounds it.
        if (targetItem as Object == null)
        {
            isNoTarget = true;
            MoveToRandomPosition(3f);
            return;
        }
        
        targetPosition = targetItem.TargetPosition;
        targetPosition.y = transform.position.y;
        enemyDirection = Vector3.Normalize(targetPosition - transform.position);
        Move(enemyDirection);
    }

    private void MoveToBlackHole()
    {
        if (followTimer == 0)
        {
            followTimer += Time.deltaTime;
        }
        else if (followTimer < 3f)
        {
            // Gives up once the target hole is gone or has caught up in level, since it can no
            // longer be eaten.
            if (targetItem as Object == null || targetItem.GetItemLevel() >= currentLevel)
            {
                isNoTarget = true;
                followTimer = 0f;
                isFollow = false;
                return;
            }
            targetPosition = targetItem.TargetPosition;
            targetPosition.y = transform.position.y;
            enemyFollowDirection = Vector3.Normalize(targetPosition - transform.position);
            Move(enemyFollowDirection);
            followTimer += Time.deltaTime;
        }
        else if (followTimer >= 3f)
        {
            // The new search skips the current target, so after a burst the enemy switches targets
            // or wanders if nothing else is eatable.
            followTimer = 0f;
            isFollow = false;
            GetNewTarget();
        }
    }

    //物体运动方法  Vector2.right 世界坐标 前 后 左 右
    //每一次定义的值随机，创造随机方向
    private void GetRandomDirection()
    {
        Vector3 directionX = UnityEngine.Random.Range(-1f, 1f) * Vector3.right;
        Vector3 directionZ = UnityEngine.Random.Range(-1f, 1f) * Vector3.forward;
        // X and Z are each drawn from -1 to 1 and then normalized. If both are 0 the vector stays
        // zero and the hole stands still for that wander.
        enemyRandomDirection = (directionX + directionZ).normalized;
    }

    private void UpdateLists()
    {
        UpdatePositionsList();
        UpdateEatableList();
    }

    private void UpdatePositionsList()
    {
        for (int i = itemsCollider.Count - 1; i >= 0; --i)
        {
            if (itemsCollider[i] == null)
            {
                itemsCollider.RemoveAt(i);
            }
        }
    }

    private void UpdateEatableList()
    {
        for (int i = eatableTargets.Count - 1; i >= 0; --i)
        {
            // Only strictly lower levels are eatable, so entries whose level has caught up are
            // dropped along with destroyed ones.
            if (eatableTargets[i] as Object == null)
            {
                eatableTargets.RemoveAt(i);
            }
            else if (eatableTargets[i].GetItemLevel() >= currentLevel)
            {
                eatableTargets.RemoveAt(i);
            }
        }
    }

    private void GetNewTarget()
    {
       // 合并的数组只会删除
        UpdateLists();
        GetEatableItem();
        GetNearestItem();

    }

    //获得可吃物品的列表
    private void GetEatableItem()
    {
        foreach (var item in itemsCollider)
        {
            if (item == null) continue;

            var controller = item.GetComponentInParent<IItemsDataInfo>();

            //跳过当前目标
            if (controller == targetItem) continue;

            // Skips anything at or above the enemy's own level.
            if (controller.GetItemLevel() >= currentLevel) continue;

            if (eatableTargets.Contains(controller)) continue;

            eatableTargets.Add(controller);
        }

        if (eatableTargets.Count == 0)
        {
            isNoTarget = true;
            // Resetting the timer makes the wander start with a new direction.
            randomDirectionTimer = 0f;

            return;
        }
    }

    //获得可吃的黑洞和物品的列表
    private void GetNearestItem()
    {
        if (eatableTargets.Count == 0) return;

        float minDistance = float.MaxValue;
        IItemsDataInfo nearestTarget = null;
        Vector3 TargetPosition = Vector3.zero;

        holeTargets.Clear();
        for (int i = 0; i < eatableTargets.Count; i++)
        {
            if (!(eatableTargets[i] is IHole target)) continue;

            holeTargets.Add(target);
        }

        // Any live hole is chosen over every item, whatever the distances; items are considered
        // only when the list holds no hole.
        if (holeTargets.Count != 0)
        {
            foreach (var target in holeTargets)
            {
                Vector3 holeTargetPosition = target.TargetPosition;
                holeTargetPosition.y = transform.position.y;
                // Squared distance on the XZ plane (Y is flattened) orders targets the same as
                // true distance. With <=, a tie goes to the later entry.
                var distance = Vector3.SqrMagnitude(holeTargetPosition - transform.position);
                if (distance <= minDistance && targetItem != target as IItemsDataInfo && !target.IsDead)
                {
                    minDistance = distance;
                    nearestTarget = target as IItemsDataInfo;
                    TargetPosition = holeTargetPosition;
                }
            }
        }
        else
        {
            foreach (var target in eatableTargets)
            {
                Vector3 tempTargetPosition = target.TargetPosition;
                tempTargetPosition.y = transform.position.y;
                var distance = Vector3.SqrMagnitude(tempTargetPosition - transform.position);
                if (distance <= minDistance && targetItem != target)
                {
                    minDistance = distance;
                    nearestTarget = target;
                    TargetPosition = tempTargetPosition;
                }
            }
        }

        if (nearestTarget == null)
        {
            isNoTarget = true;
            randomDirectionTimer = 0f;
            return;
        }

        isNoTarget = false;
        targetItem = nearestTarget;
        
        // Only hole targets enter follow mode with a fresh burst timer.
        if (targetItem is IHole)
        {
            isFollow = true;
            followTimer = 0f;
        }
    }

    //初始化方法
    private void InitFlags()
    {
        // Drops the chase entirely: the next frames wander and then search again.
        isNoTarget = true;
        randomDirectionTimer = 0f;
        isFollow = false;
        followTimer = 0f;
        initTimer = 0f;
    }

    private void UpdateSearchRange()
    {
        // Returns the search collider to the radius captured in OnStart.
        searchRange.radius = searchRangeRadius;
        searchRange.radius = previousSearchRangeRadius;
    }

    private void InitFollowItem()
    {
        enemyNameText.text = playerName;
        // Shows one random star object and one random background object, and the name label shows
        // playerName.
        iconStar[Random.Range(0, iconStar.Length)].SetActive(true);
        iconBg[Random.Range(0, iconBg.Length)].SetActive(true);
    }

    /// <summary>
    /// Reports this hole to the position monitor as an enemy.
    /// </summary>
    public PositionMonitorTargetType MonitorType => PositionMonitorTargetType.Enemy;

    public void ChangeVisibleState(bool flag)
    {
    }
}

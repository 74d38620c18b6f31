/*
 * Keeps a list of registered targets and, on each LateUpdate while enabled, marks each one visible
 * or not by whether its position falls inside the main camera's viewport. For every target outside
 * it, a clamped screen point, a direction and the target type are computed from the target's
 * bearing relative to centerTarget and stored in three parallel lists. UpdateDirection turns those
 * lists into pooled EnemyMonitorItem markers under container. Because it runs before the lists are
 * rebuilt, the markers shown in a frame use the data from the previous LateUpdate. Targets are
 * registered through AddTarget and RemoveTarget, usually reached via the lazily found Instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敌人预警器
/// </summary>
public class EnemyPositionMonitor : MonoBehaviour
{
    public float updateTime = 0.2f;
    public EnemyMonitorItem viewTemplate;
    public Transform container;

    public Camera mainCamera;
    public Camera uiCamera;

    public Transform testCube;
    /// <summary>
    /// x and y bound the marker's viewport x; z and w bound its viewport y.
    /// </summary>
    public Vector4 viewPortRange;

    public float planeDistance;

    public bool enableDebug;

    public Transform centerTarget;

    /// <summary>
    /// Pool of markers that only grows; surplus items are hidden rather than destroyed.
    /// </summary>
    List<EnemyMonitorItem> instanceList;

    List<IPositionMonitorTarget> currentMoniteTargets;

    /// <summary>
    /// positionList, directionList and typeList share indices: entry i of each describes the same
    /// off-screen target.
    /// </summary>
    private List<Vector3> positionList;
    private List<Vector3> directionList;
    private List<PositionMonitorTargetType> typeList;

    public bool EnableMonitor
    {
        get
        {
            return enableMonitor;
        }
        // Disabling hides every marker at once, because LateUpdate then returns before
        // UpdateDirection. Re-enabling first shows markers from the lists left by the last enabled
        // frame.
        set
        {
            if(enableMonitor == value)
            {
                return;
            }
            enableMonitor = value;
            if(!enableMonitor)
            {
                for (int i = 0; i < instanceList.Count; i++)
                {
                    var item = instanceList[i];
                    if(item.gameObject.activeSelf)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Falls back to searching the scene when no instance is set, for example after OnDisable
    /// cleared it. If none is found, it logs and returns null.
    /// </summary>
    public static EnemyPositionMonitor Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(EnemyPositionMonitor)) as EnemyPositionMonitor;
                if (!instance)
                {
                    Debug.Log("Can not find EnemyPositionMonitor instance");
                }
            }
            return instance;
        }
    }
    static EnemyPositionMonitor instance;

    private void Awake()
    {
        // The lists are only created here, so AddTarget, RemoveTarget and EnableMonitor depend on
        // Awake having run.
        instance = this;

        instanceList = new List<EnemyMonitorItem>();
        currentMoniteTargets = new List<IPositionMonitorTarget>();
        positionList = new List<Vector3>();
        directionList = new List<Vector3>();
        typeList = new List<PositionMonitorTargetType>();
    }

    private void OnDisable()
    {
        instance = null;
    }

    private void Start()
    {
        mainCamera = Camera.main;
    }



    /// <summary>
    /// Hides all markers, then activates one per stored direction. When the pool is shorter than
    /// the list, it instantiates a new marker from viewTemplate.
    /// </summary>
    private void UpdateDirection()
    {
        foreach (EnemyMonitorItem item in instanceList)
        {
            if(item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < directionList.Count; i++)
        {
            if (i >= instanceList.Count)
            {
                EnemyMonitorItem itemInstance = Instantiate(viewTemplate);
                itemInstance.transform.SetParent(container);
                itemInstance.transform.localScale = Vector3.one;
                instanceList.Add(itemInstance);
            }

            EnemyMonitorItem item = instanceList[i];

            // 活动中
            if (directionList.Count != 0 && directionList.Count > i)
            {
                if(!item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(true);
                }
                Vector3 point = positionList[i];
                point.z = 0;
                // The z of the UI-camera point is dropped before the marker is placed.
                item.transform.position = point;
                //向量方向计算出怪兽所在的方向
                item.UpdateDirectionItem(directionList[i]);
                item.Init(typeList[i]);
                // Moving to last sibling draws later markers over earlier ones.
                item.transform.SetAsLastSibling();
            }
            // 同屏
            else
            {
                if (item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
    }

    private bool enableMonitor;

    private void LateUpdate()
    {
        if(!enableMonitor)
        {
            return;
        }
        // Shows the lists from the previous frame before they are cleared and refilled below.
        UpdateDirection();
        positionList.Clear();
        directionList.Clear();
        typeList.Clear();

        Vector3 centerRight = centerTarget.right;
        Vector3 centerForward = centerTarget.forward;
        for (int i = 0; i < currentMoniteTargets.Count; i++)
        {
            IPositionMonitorTarget monster = currentMoniteTargets[i];
            var targetPosition = monster.TargetPosition;
            // Height is flattened to zero before projecting, so the viewport test uses the
            // target's point at height zero.
            targetPosition.y = 0;
            var vp = mainCamera.WorldToViewportPoint(targetPosition);
            // 怪物位置在视口
            if (vp.x >= 0 && vp.x <= 1 && vp.y >= 0 && vp.y <= 1)
            {
                monster.ChangeVisibleState(true);
            }
            // 怪兽位置不在视口
            else
            {
                monster.ChangeVisibleState(false);
                vp.z = planeDistance;

                var centerPosition = centerTarget.position;
                var v = targetPosition - centerPosition;
                v.Normalize();

                // Dot products with centerTarget's right and forward give the bearing in its own
                // frame. A target straight to the right gives alongRight 1 and alongForward 0, so
                // viewDirection is (0.5,0,0) and the viewport point is (1,0.5) before clamping.
                float alongRight = Vector3.Dot(v, centerRight);
                float alongForward = Vector3.Dot(v, centerForward);

                Vector3 viewDirection = new Vector3(alongRight * 0.5f, alongForward * 0.5f, 0);

                Vector3 viewProt = (new Vector3(0.5f, 0.5f, 0)) + viewDirection;

                // Clamping keeps the marker inside the configured margins, even when the bearing
                // points toward a corner.
                viewProt.x = Mathf.Clamp(viewProt.x, viewPortRange.x, viewPortRange.y);
                viewProt.y = Mathf.Clamp(viewProt.y, viewPortRange.z, viewPortRange.w);
                positionList.Add(uiCamera.ViewportToWorldPoint(viewProt));
                directionList.Add(viewDirection);
                typeList.Add(monster.MonitorType);
            }
        }
    }

    public void AddTarget(IPositionMonitorTarget enemy)
    {
        // Duplicate registrations are ignored.
        if(currentMoniteTargets.Contains(enemy))
        {
            return;
        }
        currentMoniteTargets.Add(enemy);
    }

    public void RemoveTarget(IPositionMonitorTarget enemy)
    {
        // Targets that were never added are ignored.
        if (!currentMoniteTargets.Contains(enemy))
        {
            return;
        }
        currentMoniteTargets.Remove(enemy);
    }

}

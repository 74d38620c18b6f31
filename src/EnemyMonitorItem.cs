/*
 * Shows one off-screen target marker: an icon plus an arrow placed around it, with sprites chosen
 * by target type.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyMonitorItem : MonoBehaviour
{
    [System.Serializable]
    public class MonitorConfig
    {
        public PositionMonitorTargetType type;
        public Sprite icon;
        public Sprite arrow;
    }
    public Transform directionItem;
    public float distance;
    public Image icon;
    public Image arrow;
    public MonitorConfig[] configs;
    private PositionMonitorTargetType currentType = PositionMonitorTargetType.Invalid;

    /// <summary>
    /// The arrow's up axis points along direction and it sits distance units out along it.
    /// direction is not normalized, so (0.5,0,0) with distance 100 gives local position (50,0,0).
    /// </summary>
    public void UpdateDirectionItem(Vector3 direction)
    {
        directionItem.up = direction;
        directionItem.localPosition = direction * distance;
    }

    public void Init(PositionMonitorTargetType type)
    {
        // Repeated calls with the same type skip the search. If no config matches, the type is
        // still stored and the sprites stay as they were.
        if(type == currentType)
        {
            return;
        }
        currentType = type;
        for (int i = 0; i < configs.Length; i++)
        {
            MonitorConfig config = configs[i];
            if(config.type == type)
            {
                icon.sprite = config.icon;
                arrow.sprite = config.arrow;
                break;
            }
        }
    }
}

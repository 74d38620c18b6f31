/*
 * Editor helper whose context-menu action stores the object's direct children, in hierarchy order,
 * as the road points HumanRevive reads.
 */
using UnityEngine;

public class HumanRoadPositions : MonoBehaviour
{
    public Transform[] humanRoadPointsPositions;

    [ContextMenu("GetPositions")]
    private void GetPositions()
    {
        // Rebuilt from scratch on each run, so the action must be run again after adding or
        // reordering children.
        humanRoadPointsPositions = new Transform[transform.childCount];
        int index = 0;
        foreach(Transform tran in transform)
        {
            humanRoadPointsPositions[index] = tran;
            index++;
        }
    }
}

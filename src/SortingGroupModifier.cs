/*
 * Computes a sorting order from the value SortingGroup passes in and applies it to its canvas and,
 * if enabled, its child renderers.
 */
using UnityEngine;

public class SortingGroupModifier : MonoBehaviour
{
    public bool applyToRenderers = true;

    public ModifyType modifyType;
    public int value;

    private Renderer[] renderers;
    private Canvas canvas;

    public enum ModifyType
    {
        Relative,
        Override
    }

    private void Awake()
    {
        if (applyToRenderers)
        {
            renderers = GetComponentsInChildren<Renderer>(true);
        }

        canvas = GetComponent<Canvas>();
    }

    public void ApplySortingOrder(int baseValue)
    {
        int realValue = 0;

        if (modifyType == ModifyType.Relative)
        {
            // Relative offsets the base, e.g. base 10 with value 2 gives 12; Override uses value
            // alone, e.g. 5 whatever the base.
            realValue = baseValue + value;
        }
        else if (modifyType == ModifyType.Override)
        {
            realValue = value;
        }

        // renderers is only filled when the flag was set at Awake.
        if (applyToRenderers && renderers != null)
        {
            foreach (Renderer r in renderers)
            {
                r.sortingOrder = realValue;
            }
        }

        if (canvas != null)
        {
            canvas.sortingOrder = realValue;
        }
    }
}

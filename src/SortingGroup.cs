/*
 * Sets one sorting order on this object's canvas and, if enabled, on all child renderers, then
 * lets each child SortingGroupModifier override or offset it.
 */
using UnityEngine;

public class SortingGroup : MonoBehaviour
{
    public bool applyToRenderers = true;

    private int currentSortingOrder;
    private Renderer[] renderers;
    private SortingGroupModifier[] modifiers;
    private Canvas canvas;

    private void Awake()
    {
        if (applyToRenderers)
        {
            // Includes inactive children; the list is taken once, so renderers added later are not
            // updated.
            renderers = GetComponentsInChildren<Renderer>(true);
        }

        modifiers = GetComponentsInChildren<SortingGroupModifier>(true);
        canvas = GetComponent<Canvas>();
    }

    public void ApplySortingOrder(int newValue)
    {
        currentSortingOrder = newValue;

        if (applyToRenderers)
        {
            foreach (Renderer r in renderers)
            {
                r.sortingOrder = newValue;
            }
        }

        if (canvas != null)
        {
            canvas.sortingOrder = newValue;
        }

        // Modifiers run last, so their values win over the base value on renderers both touch.
        foreach (SortingGroupModifier m in modifiers)
        {
            m.ApplySortingOrder(newValue);
        }
    }

}

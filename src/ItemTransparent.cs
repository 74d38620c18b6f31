/*
 * Trigger volume that turns an item's special material on while its collider is inside and off
 * again when it leaves. Only Item-tagged colliders whose parent has a SetMaterial component are
 * affected.
 */
using UnityEngine;

public class ItemTransparent : MonoBehaviour
{

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Item"))
        {
            return;
        }
        // SetMaterial is looked up on the collider's parent, so item colliders are expected to be
        // children of the item object.
        var setMat = other.transform.parent.GetComponent<SetMaterial>();
        if (setMat == null)
        {
            return;
        }
        setMat.SetSpecialMaterial(true);
    }

    void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Item"))
        {
            return;
        }
        var setMat = other.transform.parent.GetComponent<SetMaterial>();
        if (setMat == null)
        {
            return;
        }
        setMat.SetSpecialMaterial(false);
    }
}

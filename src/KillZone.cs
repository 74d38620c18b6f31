/*
 * Trigger that kills an entering item by sending Kill to the parent of its Item-tagged collider.
 */
using UnityEngine;

/// <summary>
/// deadzone for BattleRoyale or soloplay
/// </summary>
public class KillZone : MonoBehaviour
{

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Item"))
        {
            return;
        }
        if(other.transform.parent == null)
        {
            return;
        }
        // DontRequireReceiver stops a parent without a Kill method from raising an error.
        other.transform.parent.SendMessage("Kill", null, SendMessageOptions.DontRequireReceiver);
    }
}

/*
 * Relays trigger entries on this collider to the EnemyController's HanleTriggerExitItemArea
 * handler.
 */
using UnityEngine;

public class ItemExitHandler : MonoBehaviour
{
    private EnemyController owner;
    void Awake()
    {
        owner = GetComponentInParent<EnemyController>();
    }

    void OnTriggerEnter(Collider other)
    {
        owner.HanleTriggerExitItemArea(other);
    }



}

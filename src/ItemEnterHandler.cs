/*
 * Relays trigger entries on this collider to the EnemyController found on this object or a parent.
 */
using UnityEngine;

public class ItemEnterHandler : MonoBehaviour
{
    private EnemyController owner;

    void Awake()
    {
        owner = GetComponentInParent<EnemyController>();
    }

    void OnTriggerEnter(Collider other)
    {
        owner.HanleTriggerEnterItemArea(other);
    }

}

/*
 * Relays trigger entries on this collider to the EnemyController's search-area handler on this
 * object or a parent.
 */
using UnityEngine;

public class SearchEnterHandler : MonoBehaviour
{
    private EnemyController owner;

    void Awake()
    {
        owner = GetComponentInParent<EnemyController>();
    }
    void OnTriggerEnter(Collider other)
    {
        owner.HandleTriggerEnterSearchArea(other);
    }

}

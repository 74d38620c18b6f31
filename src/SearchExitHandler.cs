/*
 * Finds the EnemyController on this object or a parent in Awake.
 */
using UnityEngine;

public class SearchExitHandler : MonoBehaviour
{
    private EnemyController owner;

    void Awake()
    {
        owner = GetComponentInParent<EnemyController>();
    }
}

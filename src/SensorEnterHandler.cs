/*
 * Forwards trigger entries on this object to its SensorController, which RequireComponent keeps
 * attached.
 */
using UnityEngine;

[RequireComponent(typeof(SensorController))]
public class SensorEnterHandler : MonoBehaviour
{
    private SensorController owner;

    private void Awake()
    {
        owner = GetComponent<SensorController>();
    }

    void OnTriggerEnter(Collider other)
    {
        owner.HandleTriggerEnter(other);
    }
}

/*
 * Forwards trigger stays on this object to its SensorController, which RequireComponent keeps
 * attached.
 */
using UnityEngine;

[RequireComponent(typeof(SensorController))]
public class SensorStayHandler : MonoBehaviour
{
    private SensorController owner;

    private void Awake()
    {
        owner = GetComponent<SensorController>();
    }

    void OnTriggerStay(Collider other)
    {
        owner.HandleTriggerStay(other);
    }
}

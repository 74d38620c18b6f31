/*
 * Forwards trigger exits on this object to its SensorController, which RequireComponent keeps
 * attached.
 */
using UnityEngine;

[RequireComponent(typeof(SensorController))]
public class SensorExitHandler : MonoBehaviour
{
    private SensorController owner;

    private void Awake()
    {
        owner = GetComponent<SensorController>();
    }

    void OnTriggerExit(Collider other)
    {
        owner.HandleTriggerExit(other);
    }

}

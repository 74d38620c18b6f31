/*
 * Filters trigger events by tag and re-raises them as C# events; separate handler components on
 * the same object call the Handle methods. Each Handle method returns early when nothing has
 * subscribed. It passes on a collider only when its tag matches any entry in targetTags.
 */
using System;
using UnityEngine;

public class SensorController : MonoBehaviour
{
    [Tag]
    public string[] targetTags;
    public bool showGizmos;
    public bool enableDebug;

    private Rigidbody rigidbody;

    public event Action<Collider> TriggerEnter;
    public event Action<Collider> TriggerExit;
    public event Action<Collider> TriggerStay;

    private void Awake()
    {
        // SetEnable wakes this Rigidbody, so enabling needs one on this object.
        rigidbody = GetComponent<Rigidbody>();
    }

    public void HandleTriggerEnter(Collider other)
    {
        if(TriggerEnter == null)
        {
            return;
        }

        // For example, with targetTags {"Player", "Enemy"} an Enemy-tagged collider passes; an
        // empty array passes nothing.
        if(Tag.CheckTag(other, targetTags))
        {
            if(enableDebug)
            {
                Debug.Log("SensorController OnTriggerEnter " + other.name, other.gameObject);
            }
            
            TriggerEnter(other);
        }
    }

    public void HandleTriggerExit(Collider other)
    {
        if(TriggerExit == null)
        {
            return;
        }

        if(Tag.CheckTag(other, targetTags))
        {
            if(enableDebug)
            {
                Debug.Log("SensorController OnTriggerExit " + other.name, other.gameObject);
            }
            TriggerExit(other);
        }
    }

    public void HandleTriggerStay(Collider other)
    {
        if(TriggerStay == null)
        {
            return;
        }

        if(Tag.CheckTag(other, targetTags))
        {
            if(enableDebug)
            {
                Debug.Log("SensorController OnTriggerStay " + other.name, other.gameObject);
            }
            TriggerStay(other);
        }
    }

    public void SetEnable(bool enable)
    {
        if(enable)
        {
            gameObject.SetActive(true);
            // Woken after reactivation so the physics body is not left asleep.
            rigidbody.WakeUp();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDrawGizmos()
    {
        if(!showGizmos)
        {
            return;
        }

        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if(boxCollider != null)
        {
            Gizmos.color = Color.cyan;
            // The matrix puts the gizmo in this object's local space, where the collider's center
            // and size are given.
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
        }
    }
}

/*
 * Flies an object along a curved path from a start to a destination over duration, then ends the
 * flight. StartFly or either StartFlying overload resets the path and timer. Update then advances
 * the timer and places the object on the curve. When the timer ends, it runs the completion action
 * and either returns the object to its owner container, deactivates it after delayDisable, or
 * destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ViewFlyItem : MonoBehaviour
{
    public Vector2 handleInRange = new Vector2(-1, 1);
    public float duration;
    public float constValue;
    public float zValue;

    [Header("Intro Para")]
    public Transform startPoint;
    public Transform endPoint;
    public bool onlyDisable;
    public bool disableRandom;
    public float delayDisable;

    internal Action CompleteAction;

    bool enableFlying;
    Timer timer;
    Vector3 startPosition;
    Vector3 targetPosition;
    Vector3 currentHandleIn;
    IInstanceContainer container;

    private void Update()
    {
        UpdateFlyingState();
    }

    public void StartFly()
    {
        gameObject.SetActive(true);
        transform.position = startPoint.position;
        StartFlying(null, startPoint.position, endPoint.position, null);
    }

    public void StartFlying(IInstanceContainer owner, Vector3 srcPosition, Vector3 destPosition, Action action)
    {
        transform.position = srcPosition;
        startPosition = srcPosition;
        targetPosition = destPosition;
        enableFlying = true;
        CompleteAction = action;
        // Without a supplied handle, the start handle's x is random within handleInRange, or fixed
        // at its x when disableRandom is set. Its y and z come from constValue and zValue.
        var handle = disableRandom ? handleInRange.x : UnityEngine.Random.Range(handleInRange.x, handleInRange.y);
        currentHandleIn = new Vector3(handle, constValue, zValue);
        container = owner;
        timer = new Timer(duration, false);
    }

    public void StartFlying(IInstanceContainer owner, Vector3 handleIn, Vector3 srcPosition, Vector3 destPosition, Action action)
    {
        transform.position = srcPosition;
        startPosition = srcPosition;
        targetPosition = destPosition;
        enableFlying = true;
        CompleteAction = action;
        currentHandleIn = handleIn;
        container = owner;
        timer = new Timer(duration, false);
    }

    private void UpdateFlyingState()
    {
        if (!enableFlying)
        {
            return;
        }
        timer.Update();
        var delta = timer.NormalizedTime;
        // The end handle equals the target, so the curve bows only toward startPosition plus
        // currentHandleIn and reaches targetPosition when delta is 1.
        transform.position = BezierCurvy.Bezier(startPosition + currentHandleIn, startPosition, targetPosition, targetPosition, delta);
        if(timer.IsEnd)
        {
            if(CompleteAction != null)
            {
                CompleteAction();
            }
            // This is cleared before the object is recycled, disabled or destroyed, so later
            // frames do nothing until another flight starts.
            enableFlying = false;
            if(container != null)
            {
                container.Recycle(gameObject);
            }
            else if(onlyDisable)
            {
                StartCoroutine(DelayDisable());
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    IEnumerator DelayDisable()
    {
        yield return new WaitForSeconds(delayDisable);
        gameObject.SetActive(false);
    }
}

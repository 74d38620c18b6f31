/*
 * Drives one flying icon through a sequence of timed phases: an optional hold where a rigidbody
 * spins it, a per-item delay, then a curved flight to a destination. StartFlyingFromUI2UI sets the
 * endpoints, completion callback and first phase, and each phase change through the FlyState
 * setter starts a fresh timer. Update and FixedUpdate advance whichever phase is active, and when
 * flight ends the callback runs before the object is destroyed or disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIFlyItem : MonoBehaviour
{
    public enum FlyStateType
    {
        None,
        Prepare,
        Flying,
        Delay
    }

    public float duration;
    public float constValue;
    public Vector2 handleInRange = new Vector2(-1, 1);
    public bool mainMenu;
    public bool onlyDisable; // 完成後只有disable gameObject 沒destroy
    public float holdTime;
    public float delayTime; // 每個飛行道具之間的時間 side effect: 每個enable的時間都落差一點 所以第一個會比第二個提早disable
    public float torqueForce;
    public bool enableScale;
    public Vector3 targetScale;
    public Vector3 scaleOffset; // 每個index對應grow多少scale
    public bool enableRotation;
    [Rotation]
    public Quaternion targetRotation;
    public Image icon;
    public string valueConverterName;
    public bool enableActionList;

    /// <summary>
    /// Position of this item in its burst; it shrinks the item by scaleOffset per step when flight
    /// starts.
    /// </summary>
    internal float indexOffset;
    internal Action CompleteAction;

    private bool enableFlying;
    private Timer timer;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private Vector3 currentHandleIn;
    private FlyStateType flyState;
    private Vector3 forceDirection;
    private Rigidbody rigidbody;

    public FlyStateType FlyState
    {
        get { return flyState; }
        set
        {
            // Setting the current state again does nothing, so the running timer is not restarted.
            if (flyState == value)
                return;
            flyState = value;
            switch (flyState)
            {
                case FlyStateType.Prepare:
                    timer = new Timer(holdTime);
                    forceDirection = UnityEngine.Random.onUnitSphere;

                    if (rigidbody)
                    {
                        // Physics is enabled only during the hold so the torque can spin the item;
                        // flight makes it kinematic so the path alone positions it.
                        rigidbody.isKinematic = false;
                        rigidbody.WakeUp();
                    }
                    break;
                case FlyStateType.Flying:
                    timer = new Timer(duration);
                    if (rigidbody)
                        rigidbody.isKinematic = true;

                    // With scaleOffset 0.1 per axis and indexOffset 2, the item flies at scale
                    // 0.8.
                    transform.localScale = Vector3.one - scaleOffset * indexOffset;
                    break;
                case FlyStateType.Delay:
                    timer = new Timer(delayTime);
                    break;
            }
        }
    }

    private void Awake()
    {
        // Registration lets the manager clear items that are still in flight; a manager must
        // therefore exist when the item awakes.
        UIItemFlyManager.Instance.RegisterFlyItem(gameObject);
    }

    private void FixedUpdate()
    {
        UpdateHoldState();
    }

    private void Update()
    {
        UpdateDelay();
        UpdateFlyingState();

        // pause時還是可以有作用
        if (MathUtility.Approximately(Time.timeScale, 0.0f, 0.001f))
        {
            // FixedUpdate stops running when timeScale is 0, so the hold phase is also advanced
            // here while paused.
            UpdateHoldState();
        }
    }

    public void StartFlyingFromUI2UI(Vector3 srcPosition, Vector3 destPosition, Action action, bool enablePrepare = false)
    {
        rigidbody = GetComponentInChildren<Rigidbody>();

        if (!enablePrepare)
        {
            FlyState = FlyStateType.Flying;
            timer = new Timer(duration);
        }
        else
        {
            FlyState = FlyStateType.Prepare;
            timer = new Timer(holdTime);
        }

        transform.position = srcPosition;
        startPosition = srcPosition;
        targetPosition = destPosition;
        enableFlying = true;
        CompleteAction = action;
        // The curve handle gets a random sideways component within handleInRange and a fixed
        // constValue height, so items from one burst take different arcs.
        float tangentX = UnityEngine.Random.Range(handleInRange.x, handleInRange.y);
        currentHandleIn = new Vector3(tangentX, constValue, 0);
    }

    public void SetIcon(string iconName)
    {
        if (icon == null)
            return;
        Dravetix.DataBinding.IValueConverter converter = Dravetix.DataBinding.ValueConverterProvider.Instance.GetValueConverter(valueConverterName);
        icon.sprite = converter.Convert(iconName, typeof(Sprite)) as Sprite;
    }

    private void UpdateFlyingState()
    {
        if (FlyState != FlyStateType.Flying)
            return;

        if (!mainMenu)
        {
            // Unscaled time keeps the flight moving while the game is paused.
            timer.Update(Time.unscaledDeltaTime);
        }
        else
        {
            timer.Update();
        }

        float curveT = timer.NormalizedTime;
        transform.position = BezierCurvy.Bezier(startPosition + currentHandleIn, startPosition, targetPosition, targetPosition, curveT);

        if (enableScale)
        {
            transform.localScale = Vector3.Lerp(Vector3.one, targetScale, curveT);
        }

        if (enableRotation)
        {
            // Interpolating from the current rotation each frame rather than a fixed start makes
            // the turn front-loaded rather than linear.
            transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, curveT);
        }

        if (timer.IsEnd)
        {
            // The callback runs before the object goes away, so the listener sees the arrival even
            // when the item is destroyed in the same frame.
            if (CompleteAction != null)
                CompleteAction();
            enableFlying = false;
            if (!onlyDisable)
                Destroy(gameObject);
            else
               gameObject.SetActive(false);
            FlyState = FlyStateType.None;
        }
    }

    private void UpdateDelay()
    {
        if (FlyState != FlyStateType.Delay)
            return;
        timer.Update(Time.unscaledDeltaTime);
        if (timer.IsEnd)
        {
            FlyState = FlyStateType.Flying;
        }
    }

    private void UpdateHoldState()
    {
        if (FlyState != FlyStateType.Prepare)
            return;

        if (!mainMenu)
        {
            timer.Update(Time.unscaledDeltaTime);
        }
        else
        {
            timer.Update();
        }

        // Torque is applied on every hold tick along the direction picked when the hold began.
        if (rigidbody)
        {
            rigidbody.AddTorque(torqueForce * forceDirection);
        }

        if (timer.IsEnd)
        {
            // Hold always leads into Delay, which then hands over to Flying.
            FlyState = FlyStateType.Delay;
        }
    }
}

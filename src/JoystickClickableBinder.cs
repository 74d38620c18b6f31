/*
 * Combines a floating virtual joystick and a button in one touch area. A press puts the base under
 * the finger; drags move the knob and push an axis, scaled by drag distance, and a pressed flag
 * through data bindings. A press that starts inside clickArea is also forwarded to clickButton and
 * stays pending until a drag, a release or dragDetectTime ends it. A release while still pending
 * counts as the button's click. The first drag past minMovement swaps clickItem for the base; a
 * release swaps them back.
 */
using Dravetix.DataBinding;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class JoystickClickableBinder : MonoBehaviour
    , IPointerDownHandler, IPointerUpHandler
    , IDragHandler, IPointerClickHandler
    , IEndDragHandler
    , IPointerEnterHandler, IPointerExitHandler
{
    public string path;
    public string flagPath;
    public AxisOption axisOption;
    /// <summary>
    /// The axis length is the drag distance itself, clamped to minMovement..maxMovement in
    /// container units, not a 0 to 1 fraction.
    /// </summary>
    public float minMovement = 0.0f;
    public float maxMovement;
    public RectTransform container = null;
    public RectTransform moveItem = null;
    public RectTransform bgItem = null;
    /// <summary>
    /// Visible while the joystick is idle and hidden while a drag moves the base.
    /// </summary>
    public GameObject clickItem = null;
    public float moveScale;
    public float maxMoveDistance;
    public float resumeTime;
    public Button clickButton;
    /// <summary>
    /// Screen region in which presses, clicks and hover are also passed to clickButton.
    /// </summary>
    public RectTransform clickArea = null;

    public enum AxisOption
    {
        Both, // Vertical and Horizontal
        Horizontal,
        Vertical,
    }

    private Binding binding = null;
    private Binding flagBinding = null;
    private IDataContext dataContext = null;
    private GameInput gameInput;
    private Vector2 startPosition;
    private Vector2 inputAxis;

    private Timer timer;
    /// <summary>
    /// Knob rest point that the return animation moves toward, taken from the knob at Start.
    /// </summary>
    private Vector3 indicatorPosition;
    private bool enableResume;
    private Vector2 previousPosition;

    private int currentFingerID;
    /// <summary>
    /// Seconds that a press inside clickArea has been pending; Update sends the button a
    /// pointer-down when it reaches dragDetectTime.
    /// </summary>
    private float dragDetectTimer = 0;
    public float dragDetectTime = 0.1f;
    /// <summary>
    /// Set by a press inside clickArea and cleared by the first drag from that pointer, by the
    /// release, or by the timeout in Update.
    /// </summary>
    private bool pendingPointerDown;
    /// <summary>
    /// Tells OnPointerClick that the release already delivered the click.
    /// </summary>
    private bool clickedOnRelease;
    /// <summary>
    /// Press event kept for the delayed pointer-down; null for presses outside clickArea.
    /// </summary>
    private PointerEventData eventData;


    private bool pointerDown;
    public bool PointerDown
    {
        get { return pointerDown;}
        set 
        {
            if(pointerDown == value)
            {
                return;
            }

            pointerDown = value;

            flagBinding.UpdateSource();
        }
    }

    public Vector2 InputAxis
    {
        get 
        {
            return inputAxis;
        }

        set
        {
            if(inputAxis == value)
            {
                return ;
            }

            inputAxis = value;

            binding.UpdateSource();
        }
    }


    void Start()
    {
        timer = new Timer(resumeTime, false);

        indicatorPosition = moveItem ? moveItem.anchoredPosition : Vector2.zero;

        gameInput = GameInput.Instance;
        gameInput.CancelJoysticker += CancelInput;

        CreateBinding();
    }    

    void OnDestroy()
    {
        if (gameInput)
            gameInput.CancelJoysticker -= CancelInput;

        BindingUtility.RemoveBinding(binding, dataContext);
        BindingUtility.RemoveBinding(flagBinding, dataContext);
    }
    
    void Update()
    {
        // While a press is pending, the axis is not re-sent each frame.
        if (pointerDown && !pendingPointerDown)
        {
            binding.UpdateSource();
        }

        if(pendingPointerDown)
        {
            dragDetectTimer += Time.deltaTime;
            if(dragDetectTimer >= dragDetectTime)
            {
                if (clickButton != null)
                    clickButton.OnPointerDown(eventData);
                pendingPointerDown = false;
                dragDetectTimer = 0;
            }
        }

        if(!enableResume || moveItem == null)
        {
            return;
        }

        timer.Update();

        // Only the knob returns; the base is hidden on release rather than animated.
        moveItem.anchoredPosition = Vector3.Lerp(moveItem.anchoredPosition, 
                                                 indicatorPosition, 
                                                 timer.NormalizedTime);

        if(timer.IsEnd)
        {
            timer.Reset();
            enableResume = false;
        }
    }

    void CreateBinding()
    {
        binding = new Binding(path,this, "InputAxis", Binding.BindingMode.OneWayToSource);
        binding.Flags = Binding.ControlFlags.ResetSourceValue;

        flagBinding = new Binding(flagPath, this, "PointerDown", Binding.BindingMode.OneWayToSource);
        flagBinding.Flags = Binding.ControlFlags.ResetSourceValue;

        BindingUtility.AddBinding(new List<IBinding>() { binding, flagBinding }, transform, out dataContext);
    }

    Vector2 GetPoint(RectTransform from, RectTransform to)
    {
        var sp = RectTransformUtility.WorldToScreenPoint(null, from.position);
        Vector2 v;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(to, sp, null, out v);
        return v;
    }

    /// <summary>
    /// Zeroes the axis and flag, starts the knob's return and hides the base. It leaves clickItem
    /// and the pending state unchanged.
    /// </summary>
    void CancelInput()
    {
        InputAxis = Vector2.zero;
        enableResume = true;
        PointerDown = false;
        if (bgItem)
        {
            bgItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Always follows the finger in floating style, whatever direction and distance are passed in.
    /// Example: maxMoveDistance 80, previousPosition (0, 0), finger at (0, 200). The knob goes to
    /// (0, 80), and the base and both reference points move to (0, 120).
    /// </summary>
    void ProcessIndicatorMovement(Vector2 currentPosition, Vector3 direction, float distance)
    {
        var reachMaxDistance = false;

        // Direction here is always measured from previousPosition; a zero distance gives a zero
        // direction.
        var finalDirection = currentPosition - previousPosition;
        var finalDistance = finalDirection.magnitude;
        finalDirection = finalDirection.normalized;

        if (finalDistance <= maxMoveDistance)
        {
            // Keep Original Position
            moveItem.anchoredPosition = finalDistance * finalDirection;
            reachMaxDistance = false;
        }
        else
        {
            // Move to max distance
            moveItem.anchoredPosition = maxMoveDistance * finalDirection;
            reachMaxDistance = true;
        }


        if (reachMaxDistance)
        {
            bgItem.anchoredPosition = currentPosition - moveItem.anchoredPosition;

            previousPosition = bgItem.anchoredPosition;
            startPosition = bgItem.anchoredPosition;
        }
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        if(!GameInput.Instance.EnableInput)
        {
            InputAxis = Vector2.zero;
            return;
        }

        // Presses that do not map onto the container's plane are ignored, so the axis and flag
        // keep their values.
        if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(
            container, eventData.position, eventData.pressEventCamera, out startPosition))
        {
            return;
        }

        InputAxis = Vector2.zero;

        currentFingerID = eventData.pointerId;
        previousPosition = startPosition;

        PointerDown = true;

        // The base jumps under the finger, but it stays hidden until a drag passes minMovement.
        if (bgItem && moveItem)
        {
            bgItem.anchoredPosition = startPosition;
            moveItem.anchoredPosition = Vector2.zero;
        }

        // A press inside clickArea starts pending so a short tap can be told apart from a drag.
        if (RectTransformUtility.RectangleContainsScreenPoint(clickArea, eventData.position, eventData.pressEventCamera))
        {
            /* Filter touch move */
            dragDetectTimer = 0;
            pendingPointerDown = true;
            this.eventData = eventData;

            if (clickButton)
            {
                clickButton.OnPointerDown(eventData);
            }

            PointerDown = true;
        }
        else
        {
            PointerDown = true;
            this.eventData = null;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // With input disabled, a release from any pointer is honored: it clears the state,
        // restores clickItem and releases the button.
        if (!GameInput.Instance.EnableInput)
        {
            InputAxis = Vector2.zero;
            if (bgItem)
            {
                bgItem.gameObject.SetActive(false);
                clickItem.gameObject.SetActive(true);
            }
            PointerDown = false;
            if (clickButton != null)
                clickButton.OnPointerUp(eventData);
            return;
        }

        if (eventData.pointerId != currentFingerID)
        {
            return;
        }

        InputAxis = Vector2.zero;
        // The knob animates back after every release from the owning pointer.
        enableResume = true;

        PointerDown = false;

        // A release before any drag counts as a click on the button; OnPointerClick then gives no
        // second one.
        clickedOnRelease = pendingPointerDown;
        if (pendingPointerDown)
        {
            if (clickButton != null)
                clickButton.OnPointerClick(eventData);
            pendingPointerDown = false;
        }

        // The button gets its pointer-up whether or not the press was pending.
        if (clickButton != null)
            clickButton.OnPointerUp(eventData);

        if (bgItem)
        {
            bgItem.gameObject.SetActive(false);
            clickItem.gameObject.SetActive(true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(!GameInput.Instance.EnableInput)
        {
            InputAxis = Vector2.zero;
            return;
        }

        if (eventData.pointerId != currentFingerID)
        {
            return;
        }

        // Any drag from the owning pointer ends the pending state, so its release is not delivered
        // as a click.
        pendingPointerDown = false;

        // Drags after OnEndDrag or a cancel have cleared the flag move nothing.
        if (!pointerDown)
        {
            return;
        }

        Vector2 currentPosition;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            container, eventData.position, eventData.pressEventCamera, out currentPosition);

        var direction = (currentPosition - startPosition);
        var distance = direction.magnitude;
        var normalizeDir = direction.normalized;

        ProcessIndicatorMovement(currentPosition, normalizeDir, distance);

        if (distance < minMovement)
        {
            InputAxis = Vector2.zero;
            return;
        }
        // The first drag past minMovement shows the base and hides clickItem.
        if (bgItem && !bgItem.gameObject.activeSelf)
        {
            bgItem.gameObject.SetActive(true); 
            clickItem.gameObject.SetActive(false);
        }

        // Example: minMovement 10, maxMovement 80, and a drag of 50 upward give (0, 50); a drag of
        // 200 gives (0, 80).
        var moveDistance = Mathf.Clamp(distance, minMovement, maxMovement);

        var finalInputValue = normalizeDir * moveDistance;

        if (axisOption == AxisOption.Horizontal)
        {
            finalInputValue.y = 0;
        }
        else if (axisOption == AxisOption.Vertical)
        {
            finalInputValue.x = 0;
        }

        InputAxis = finalInputValue;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks that the release already delivered are skipped, and only clicks inside clickArea
        // reach the button.
        if (clickButton != null && !clickedOnRelease)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(clickArea, eventData.position, eventData.pressEventCamera))
            {
                clickButton.OnPointerClick(eventData);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Clears the flag when a drag ends. The axis keeps its last value, but Update stops
        // re-sending it.
        PointerDown = false;
    }

    /// <summary>
    /// Hover is forwarded to the button only when the pointer is inside clickArea.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if(clickButton)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(clickArea, eventData.position, eventData.pressEventCamera))
            {
                clickButton.OnPointerEnter(eventData);
            }
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (clickButton)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(clickArea, eventData.position, eventData.pressEventCamera))
            {
                clickButton.OnPointerExit(eventData);
            }
                
        }
    }
}

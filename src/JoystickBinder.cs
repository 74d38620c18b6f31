/*
 * Turns presses and drags on a UI area into a virtual joystick. The knob (moveItem) and base
 * (bgItem) follow the finger, and the drag offset becomes an input axis of length 0 to 1 that is
 * pushed through a binding together with a pressed flag. A third binding sets the mode: the base
 * appears where the finger lands (Floating), stays where it is (Fixed), or jumps to a clamped
 * press point and glides home after release (FixedFloating). The mode also decides which of two
 * graphics receives raycasts. Update re-sends the axis while pressed and animates the knob and
 * base back after release on a timer.
 */
using Dravetix.DataBinding;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Binder]
public class JoystickBinder : MonoBehaviour
    , IPointerDownHandler, IPointerUpHandler
    , IDragHandler, IPointerClickHandler
{
    public string path;
    public string flagPath;
    public string floatPath;
    /// <summary>
    /// Horizontal and Vertical zero the other axis component after the length is computed, so the
    /// remaining component is not rescaled.
    /// </summary>
    public AxisOption axisOption;
    /// <summary>
    /// Drags shorter than minMovement give a zero axis. Drags from minMovement to maxMovement map
    /// linearly to an axis length from 0 to 1.
    /// </summary>
    public float minMovement = 0.0f;
    public float maxMovement;
    public RectTransform container = null;

    [Header("Anchor set be left bottom")]
    public RectTransform moveItem = null;

    public RectTransform bgItem = null;
    public float moveScale;
    public float bgMoveScale;
    /// <summary>
    /// Farthest distance the knob is drawn from the base center. In Floating mode, dragging past it
    /// pulls the base along.
    /// </summary>
    public float maxMoveDistance;
    public float maxBgDistance;
    /// <summary>
    /// Duration of the timer that drives the return animation after release.
    /// </summary>
    public float resumeTime;
    public Vector2 sensitivityValue;
    public Graphic normalInputArea;
    public Graphic fixedInputArea;
    /// <summary>
    /// Upper clamp for the FixedFloating press point. The lower clamp is the base's resting
    /// anchored position recorded in Start, so presses land from that corner up and to the right.
    /// </summary>
    public Vector2 maxAnchoredPosition;
    public enum AxisOption
    {
        Both, // Vertical and Horizontal
        Horizontal,
        Vertical,
    }

    private Binding binding = null;
    private Binding flagBinding = null;
    private Binding floatModeBinding = null;
    private IDataContext dataContext = null;
    private GameInput gameInput;
    private Vector2 startPosition;
    private Vector2 inputAxis;

    private Timer timer;
    /// <summary>
    /// Knob rest point that the return animation moves toward: zero in Floating mode, otherwise the
    /// knob's position at Start.
    /// </summary>
    private Vector3 indicatorPosition;
    /// <summary>
    /// Base position after Start re-anchors it. Fixed presses put the base back here, and
    /// FixedFloating returns the base to bgOriginalPosition, which holds the same value.
    /// </summary>
    private Vector2 bgPosition;
    private bool enableResume;
    private Vector2 previousPosition;
    /// <summary>
    /// Pointer id of the press that owns the joystick; up and drag events from other pointers are
    /// ignored.
    /// </summary>
    private int currentFingerID;
    private Vector2 bgOriginalPosition;
    private Vector2 minAnchoredPosition;

    private bool pointerDown;
    /// <summary>
    /// Pushes to the flag binding only on an actual change.
    /// </summary>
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

    /// <summary>
    /// Pushes to the axis binding only on a change; Update re-sends the value every frame while
    /// pressed.
    /// </summary>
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

    private GameInput.JoystickerMode joysticker;
    /// <summary>
    /// False until Start finishes, so a mode change that comes earlier does not move the base to a
    /// bgOriginalPosition that has not been recorded yet.
    /// </summary>
    private bool init = false;
    /// <summary>
    /// Set by floatModeBinding. Every change first cancels any input in progress, then shows the
    /// base in every mode except Floating, snaps base and knob home once Start has run, and
    /// switches the raycast target.
    /// </summary>
    public GameInput.JoystickerMode Joysticker
    {
        get
        {
            return joysticker;
        }

        set
        {
            if (joysticker == value)
            {
                return;
            }

            joysticker = value;

            CancelInput();

            bgItem.gameObject.SetActive(joysticker != GameInput.JoystickerMode.Floating);

            if(joysticker != GameInput.JoystickerMode.Floating && init)
            {
                bgItem.anchoredPosition = bgOriginalPosition;
                moveItem.anchoredPosition = Vector2.zero;
            }

            UpdateInputArea();
        }
    }

    void Start()
    {
        timer = new Timer(resumeTime, false);

        gameInput = GameInput.Instance;
        gameInput.CancelJoysticker += CancelInput;

        CreateBinding();

        if(joysticker != GameInput.JoystickerMode.Floating)
        {
            bgItem.gameObject.SetActive(true);
        }
        else
        {
            bgItem.gameObject.SetActive(false);
        }

        // 设置虚拟摇杆初始状态
        var p = bgItem.position;
        // Re-centers the anchors and then restores the world position, so anchored positions from
        // here on are offsets from the parent's center.
        bgItem.anchorMin = new Vector2(0.5f, 0.5f);
        bgItem.anchorMax = new Vector2(0.5f, 0.5f);
        bgItem.position = p;

        // Read after re-anchoring, so it is the base's rest point in center-anchored space; it
        // serves as the lower clamp for FixedFloating presses.
        minAnchoredPosition = bgItem.anchoredPosition;

        indicatorPosition = joysticker == GameInput.JoystickerMode.Floating ? Vector2.zero : moveItem.anchoredPosition;
        bgPosition = bgItem ? bgItem.anchoredPosition : Vector2.zero;
        bgOriginalPosition = bgPosition;

        init = true;

        // Applies the raycast target for the starting mode; the Joysticker setter only does this
        // on later changes.
        UpdateInputArea();
    }

    void OnDestroy()
    {
        if (gameInput)
            gameInput.CancelJoysticker -= CancelInput;

        BindingUtility.RemoveBinding(binding, dataContext);
        BindingUtility.RemoveBinding(flagBinding, dataContext);
        BindingUtility.RemoveBinding(floatModeBinding, dataContext);
    }
    
    void Update()
    {
        // The InputAxis setter pushes each change, and the axis is pushed again every frame while
        // pressed because GameInput zeroes its copy once it has read it.
        if(pointerDown)
        {
            binding.UpdateSource();
        }

        // Nothing to animate until a release in a non-Floating mode sets enableResume.
        if(!enableResume || moveItem == null)
        {
            return;
        }

        timer.Update();

        // Each frame lerps from the current position by the timer's growing fraction, so the
        // return eases out and reaches the target when the fraction is 1.
        moveItem.anchoredPosition = Vector3.Lerp(moveItem.anchoredPosition, 
                                                 indicatorPosition, 
                                                 timer.NormalizedTime);

        // In Fixed mode only the knob returns; the base stays where it is.
        if (joysticker == GameInput.JoystickerMode.Floating)
        {
            bgItem.anchoredPosition = Vector3.Lerp(bgItem.anchoredPosition,
                                                     bgPosition,
                                                     timer.NormalizedTime);
        }
        else if(joysticker == GameInput.JoystickerMode.FixedFloating)
        {
            bgItem.anchoredPosition = Vector3.Lerp(bgItem.anchoredPosition,
                                                     bgOriginalPosition,
                                                     timer.NormalizedTime);
        }

        if(timer.IsEnd)
        {
            // Resetting lets the next release animate from the start again.
            timer.Reset();
            enableResume = false;
        }
    }

    /// <summary>
    /// Exactly one of the two graphics receives raycasts: fixedInputArea in Fixed mode,
    /// normalInputArea in the other modes.
    /// </summary>
    void UpdateInputArea()
    {
        if(GameInput.JoystickerMode.Fixed == joysticker)
        {
            fixedInputArea.raycastTarget = true;
            normalInputArea.raycastTarget = false;
        }
        else
        {
            fixedInputArea.raycastTarget = false;
            normalInputArea.raycastTarget = true;
        }
    }

    void CreateBinding()
    {
        // Axis and flag are only written out to the data context, never read back; the mode
        // binding uses the default direction.
        binding = new Binding(path,this, "InputAxis", Binding.BindingMode.OneWayToSource);
        binding.Flags = Binding.ControlFlags.ResetSourceValue;

        flagBinding = new Binding(flagPath, this, "PointerDown", Binding.BindingMode.OneWayToSource);
        flagBinding.Flags = Binding.ControlFlags.ResetSourceValue;

        floatModeBinding = new Binding(floatPath, this, "Joysticker");

        BindingUtility.AddBinding(new List<IBinding>() { binding, flagBinding, floatModeBinding }, 
            transform, out dataContext);
    }

    /// <summary>
    /// Places the knob relative to the base. Floating mode measures from previousPosition; the
    /// other modes use the direction and distance from startPosition that OnDrag passes in. Example
    /// in Floating mode: maxMoveDistance 100, previousPosition (0, 0), finger at (250, 0). The
    /// distance 250 exceeds 100, so the knob goes to (100, 0), the base to (150, 0), and both
    /// reference points move to (150, 0).
    /// </summary>
    void ProcessIndicatorMovement(Vector2 currentPosition, Vector3 direction, float distance)
    {
        var reachMaxDistance = false;

        Vector2 finalDirection;
        float finalDistance;
        if(joysticker == GameInput.JoystickerMode.Floating)
        {
            finalDirection = currentPosition - previousPosition;
            finalDistance = finalDirection.magnitude;
            // A drag that ends on previousPosition gives zero distance and a zero direction.
            finalDirection = finalDirection.normalized;
        }
        else
        {
            finalDirection = direction;
            finalDistance = distance;
        }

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

        if (reachMaxDistance && joysticker == GameInput.JoystickerMode.Floating)
        {
            bgItem.anchoredPosition = currentPosition - moveItem.anchoredPosition;

            previousPosition = bgItem.anchoredPosition;
            startPosition = bgItem.anchoredPosition;
        }
    }

    /// <summary>
    /// Zeroes the axis and then the flag, and puts the visuals at rest. In Floating mode it hides
    /// the base. In the other modes it shows the base, snaps the knob home, and snaps the base home
    /// once Start has run. Runs on GameInput's CancelJoysticker event and on every mode change.
    /// </summary>
    void CancelInput()
    {
        InputAxis = Vector2.zero;

        if(bgItem && joysticker == GameInput.JoystickerMode.Floating)
        {
            bgItem.gameObject.SetActive(false);
        }
        else
        {
            bgItem.gameObject.SetActive(true);
            if (init)
            {
                bgItem.anchoredPosition = bgOriginalPosition;
            }
            moveItem.anchoredPosition = Vector2.zero;
        }

        PointerDown = false;
    }

    Vector2 GetPoint(RectTransform from, RectTransform to)
    {
        var screenPoint = RectTransformUtility.WorldToScreenPoint(null, from.position);
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenPoint, null, out localPoint);
        return localPoint;
    }

    /// <summary>
    /// Starts a press. Each mode sets startPosition, the container-space point that drags are
    /// measured from, and previousPosition, which Floating drags use.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if(!GameInput.Instance.EnableInput)
        {
            InputAxis = Vector2.zero;
            return;
        }

        // Clears any axis left over from an earlier press.
        InputAxis = Vector2.zero;

        if (joysticker == GameInput.JoystickerMode.Floating)
        {
            // Floating mode moves the base under the finger but does not show it; OnDrag shows it
            // once a drag passes minMovement.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                container, eventData.position, eventData.pressEventCamera, out startPosition);

            previousPosition = startPosition;

            bgItem.anchoredPosition = startPosition;

            moveItem.anchoredPosition = Vector2.zero;
        }
        else if(joysticker == GameInput.JoystickerMode.Fixed)
        {
            // Fixed mode measures drags from the knob's own position, converted from world space
            // into container space.
            startPosition = container.InverseTransformPoint(moveItem.position);
            

            previousPosition = startPosition;

            bgItem.anchoredPosition = bgPosition;
        }
        else if(joysticker == GameInput.JoystickerMode.FixedFloating)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                container, eventData.position, eventData.pressEventCamera, out startPosition);
            // Example: min (100, 100), max (400, 300), and a press at (50, 500) put the base at
            // (100, 300).
            startPosition.x = Mathf.Clamp(startPosition.x, minAnchoredPosition.x, maxAnchoredPosition.x);
            startPosition.y = Mathf.Clamp(startPosition.y, minAnchoredPosition.y, maxAnchoredPosition.y);

            bgItem.anchoredPosition = startPosition;

            moveItem.anchoredPosition = Vector3.zero;

            previousPosition = startPosition;
        }
        
        PointerDown = true;
        // Stops any return animation still running from the previous release.
        enableResume = false;

        currentFingerID = eventData.pointerId;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // With input disabled, a release from any pointer drops the axis and the flag and does not
        // start the return animation.
        if(!GameInput.Instance.EnableInput)
        {
            InputAxis = Vector2.zero;
            if (bgItem)
            {
                bgItem.gameObject.SetActive(joysticker != GameInput.JoystickerMode.Floating);
            }
            PointerDown = false;
            return;
        }

        if (eventData.pointerId != currentFingerID)
        {
            return;
        }

        InputAxis = Vector2.zero;

        if (bgItem && joysticker == GameInput.JoystickerMode.Floating)
        {
            bgItem.gameObject.SetActive(false);
        }
     
        PointerDown = false;

        // Floating mode hides the base instead, so only the other modes animate back.
        if (joysticker != GameInput.JoystickerMode.Floating)
        {
            enableResume = true;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(!pointerDown)
        {
            return;
        }

        if(!GameInput.Instance.EnableInput)
        {
            InputAxis = Vector2.zero;
            return;
        }

        if (eventData.pointerId != currentFingerID)
        {
            return;
        }        

        Vector2 currentPosition;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            container, eventData.position, eventData.pressEventCamera, out currentPosition);

        // Measured from startPosition, which ProcessIndicatorMovement may move when a Floating
        // drag pulls the base along.
        var direction = (currentPosition - startPosition);
        var distance = direction.magnitude;
        var normalizeDir = direction.normalized;
        
        ProcessIndicatorMovement(currentPosition, normalizeDir, distance);

        // Below minMovement the knob still moves, but the axis stays zero.
        if (distance < minMovement)
        {
            InputAxis = Vector2.zero;
            return;
        }
        
        if (bgItem && !bgItem.gameObject.activeSelf)
        {
            bgItem.gameObject.SetActive(true); 
        }

        // Example: minMovement 10, maxMovement 110, and a drag of 60 to the right give InverseLerp
        // 0.5 and an axis of (0.5, 0); drags of 110 or more give length 1.
        var moveDistance = Mathf.Clamp(distance, minMovement, maxMovement);

        var value = Mathf.InverseLerp(minMovement, maxMovement, moveDistance);

        var finalInputValue = normalizeDir * value;

        // Example: a diagonal drag of full length gives about (0.71, 0.71); Horizontal leaves
        // (0.71, 0).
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
        if (!GameInput.Instance.EnableInput)
        {
            return;
        }

    }

}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Canvas raycaster that tests each graphic's screen rectangle before calling that graphic's own
/// Raycast, and that can let 2D or 3D colliders block UI hits.
/// </summary>
[AddComponentMenu("Event/Optimizated Graphic Raycaster")]
[RequireComponent(typeof(Canvas))]
public class OptimizatedGraphicRaycaster : BaseRaycaster
{
    /// <summary>
    /// -1 sets every bit, so by default blocking raycasts consider all layers.
    /// </summary>
    protected const int kNoEventMaskSet = -1;

    /// <summary>
    /// All has both the TwoD and ThreeD bits set.
    /// </summary>
    public enum BlockingObjects
    {
        None = 0,
        TwoD = 1,
        ThreeD = 2,
        All = 3,
    }

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the older field names.
    /// </summary>
    [FormerlySerializedAs("ignoreReversedGraphics")]
    [SerializeField]
    private bool m_IgnoreReversedGraphics = true;
    [FormerlySerializedAs("blockingObjects")]
    [SerializeField]
    private BlockingObjects m_BlockingObjects = BlockingObjects.None;
    [SerializeField]
    protected LayerMask m_BlockingMask = kNoEventMaskSet;

    [NonSerialized]
    private List<UnityEngine.UI.Graphic> m_RaycastResults = new List<UnityEngine.UI.Graphic>();

    private Canvas m_Canvas;
    /// <summary>
    /// The lookup result is cached even when null, so a Canvas added later is not picked up.
    /// </summary>
    private bool canvasSet = false;

    protected OptimizatedGraphicRaycaster()
    { }

    /// <summary>
    /// Priority of the raycaster based upon sort order
    /// </summary>
    /// <value>The sorting layer as a depth for the raycaster</value>
    public override int sortOrderPriority
    {
        get
        {
            // We need to return the sorting order here as distance will all be 0 for overlay.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return canvas.sortingOrder;

            return base.sortOrderPriority;
        }
    }

    /// <summary>
    /// Priority of the raycaster based upon render order
    /// </summary>
    /// <value>The render order as a depth for the raycaster</value>
    public override int renderOrderPriority
    {
        get
        {
            // We need to return the sorting order here as distance will all be 0 for overlay.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return canvas.renderOrder;

            return base.renderOrderPriority;
        }
    }

    /// <summary>
    /// Should the raycaster ignore any Graphics facing away from the raycaster?
    /// </summary>
    public bool ignoreReversedGraphics
    {
        get { return m_IgnoreReversedGraphics; }
        set { m_IgnoreReversedGraphics = value; }
    }

    /// <summary>
    /// Should any 2D or 3D blocking objects be used when clipping events?
    /// </summary>
    public BlockingObjects blockingObjects
    {
        get { return m_BlockingObjects; }
        set { m_BlockingObjects = value; }
    }

    private Canvas canvas
    {
        get
        {
            if (canvasSet)
                return m_Canvas;

            m_Canvas = GetComponent<Canvas>();
            canvasSet = true;
            return m_Canvas;
        }
    }

    /// <summary>
    /// Shared scratch list that saves an allocation on each call. It is emptied after each use, so
    /// calls must not overlap.
    /// </summary>
    [NonSerialized]
    private static readonly List<UnityEngine.UI.Graphic> s_SortedGraphics = new List<UnityEngine.UI.Graphic>();
    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        if (canvas == null)
            return;

        var currentEventCamera = eventCamera; // Propery can call Camera.main, so cache the reference
        Vector2 pos;
        if (currentEventCamera == null)
        {
            // With no camera the pointer is scaled by screen size, so x = 540 on a 1080-wide
            // screen gives 0.5.
            pos = new Vector2(eventData.position.x  / Screen.width,  eventData.position.y  / Screen.height);
        }
        else
        {
            pos = currentEventCamera.ScreenToViewportPoint(eventData.position);
        }

        // discard events that are not within the camera's bounds
        if (pos.x < 0f || pos.x > 1f || pos.y < 0f || pos.y > 1f)
            return;

        // MaxValue means nothing blocks unless a collider is hit below.
        float hitDistance = float.MaxValue;

        // Stays a zero ray when there is no event camera.
        Ray ray = new Ray();

        if (currentEventCamera != null)
            ray = currentEventCamera.ScreenPointToRay(eventData.position);

        // Overlay canvases draw over the whole scene, so colliders are not tested against them.
        if (canvas.renderMode != RenderMode.ScreenSpaceOverlay && blockingObjects != BlockingObjects.None)              
        {
            // Cast length used when there is no camera.
            float distanceToClipPlane = 100.0f;

            if (currentEventCamera != null)
                distanceToClipPlane = currentEventCamera.farClipPlane - currentEventCamera.nearClipPlane;

            if (blockingObjects == BlockingObjects.ThreeD || blockingObjects == BlockingObjects.All)
            {
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, distanceToClipPlane, m_BlockingMask))
                {
                    hitDistance = hit.distance;
                }
            }

            // With All set, the nearer of the 3D and 2D hits blocks.
            if (blockingObjects == BlockingObjects.TwoD || blockingObjects == BlockingObjects.All)
            {
                RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, distanceToClipPlane, m_BlockingMask);

                if (hit.collider != null)
                {
                    // fraction is the share of the cast length, so 0.25 of a 100-unit cast is 25
                    // units.
                    hitDistance = Mathf.Min(hitDistance, hit.fraction * distanceToClipPlane);
                }                    
            }
        }

        // Graphics come back with the top-most, highest depth first.
        m_RaycastResults.Clear();
        Raycast(canvas, currentEventCamera, eventData.position, m_RaycastResults);

        for (var index = 0; index < m_RaycastResults.Count; index++)
        {
            var go = m_RaycastResults[index].gameObject;
            bool appendGraphic = true;

            if (ignoreReversedGraphics)
            {
                if (currentEventCamera == null)
                {
                    // If we dont have a camera we know that we should always be facing forward
                    var dir = go.transform.rotation * Vector3.forward;
                    appendGraphic = Vector3.Dot(Vector3.forward, dir) > 0;
                }
                else
                {
                    // If we have a camera compare the direction against the cameras forward.
                    var cameraForward = currentEventCamera.transform.rotation * Vector3.forward;
                    var dir = go.transform.rotation * Vector3.forward;
                    appendGraphic = Vector3.Dot(cameraForward, dir) > 0;
                }
            }

            if (appendGraphic)
            {
                // Overlay and camera-less hits all get distance 0, so their order rests on depth
                // and sort order.
                float distance = 0;

                if (currentEventCamera == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    distance = 0;
                }
                else
                {
                    Transform trans = go.transform;
                    Vector3 transForward = trans.forward;
                    // Distance along the ray to the plane facing the graphic's forward axis:
                    // dot(n, p - o) / dot(n, d).
                    distance = (Vector3.Dot(transForward, trans.position - ray.origin) / Vector3.Dot(transForward, ray.direction));

                    // Check to see if the go is behind the camera.
                    if (distance < 0)
                        continue;
                }

                // Graphics at or behind the nearest blocking collider are dropped.
                if (distance >= hitDistance)
                    continue;

                var castResult = new RaycastResult
                {
                    gameObject = go,
                    module = this,
                    distance = distance,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    depth = m_RaycastResults[index].depth,
                    sortingLayer = canvas.sortingLayerID,
                    sortingOrder = canvas.sortingOrder
                };
                resultAppendList.Add(castResult);
            }
        }
    }

    public override Camera eventCamera
    {
        get
        {
            // Overlay canvases, and camera-space canvases with no camera, work in raw screen
            // coordinates.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null))
                return null;

            // Any other canvas with no assigned camera falls back to Camera.main.
            return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
        }
    }

    /// <summary>
    /// Perform a Raycast using the worldPosition and worldNormal instead of a pointer.
    /// </summary>
    /// <param name="canvas">Canvas.</param>
    /// <param name="eventCamera">Event camera.</param>
    /// <param name="pointerPosition">Ray position.</param>
    /// <param name="results">Results.</param>
    private static void Raycast (Canvas canvas, Camera eventCamera, Vector2 pointerPosition, List<UnityEngine.UI.Graphic> results)
    {
        var foundGraphics = GraphicRegistry.GetGraphicsForCanvas (canvas);

        for (int i = 0, imax = foundGraphics.Count; i < imax; ++i)
        {
            UnityEngine.UI.Graphic graphic = foundGraphics [i];

            // -1 means it hasn't been processed by the canvas, which means it isn't actually drawn
            if (!graphic.isActiveAndEnabled || !graphic.raycastTarget || graphic.depth == -1)
                continue;


            // The cheap rectangle test runs first, so graphics not under the pointer skip their
            // own Raycast and its raycast filters.
            if (RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, pointerPosition, eventCamera) == false)
                continue;


            if (graphic.Raycast (pointerPosition, eventCamera))
            {
                s_SortedGraphics.Add (graphic);
            }
        }

        // Higher depth is drawn later and so sits on top; sorting descending puts it first.
        s_SortedGraphics.Sort ((g1, g2) => g2.depth.CompareTo (g1.depth));

        for (int i = 0; i < s_SortedGraphics.Count; ++i)
            results.Add (s_SortedGraphics [i]);

        // Empties the static list for the next call.
        s_SortedGraphics.Clear ();
    }
}

/*
 * Pans an orthographic camera with a one-finger touch drag, clamped to a border box chosen from
 * the screen aspect. Awake picks the wide or narrow border and applies its size to the main camera
 * and every camera in otherCameras. Each LateUpdate, CheckBeforeDrag may start a drag when a
 * single touch begins off the UI over empty space or an allowed collider. The drag stops on end,
 * cancel or a second finger. While it lasts, Drag moves the camera by the finger delta times
 * dragSpeed, which speeds up during large moves and drops back to dragDelta during small ones.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

[System.Serializable]
public class BorderCamera
{
    public float minX;
    public float maxX;
    public float minY;
    public float maxY;
    /// <summary>
    /// When false, LateUpdate returns at once, so the camera never moves.
    /// </summary>
    public bool dragabled = true;
    public float size = 5;
}
public class CameraMove : MonoBehaviour
{
    [SerializeField]
    private BorderCamera wideBorderCamera = new BorderCamera() { size = 5 };
    [SerializeField]
    private BorderCamera narrowBorderCamera = new BorderCamera() { size = 7 };
    [Space(10)]

    [SerializeField]
    private float dragDelta = 0.0002f;
    [SerializeField]
    private float maxDragSpeed = 0.05f;

    public bool Wide { get; private set; }

    [SerializeField]
    List<Camera> otherCameras;

    BorderCamera currentBorderCamera;

    private void Awake()
    {
        // A 16:9 screen (about 1.78) counts as wide, while 4:3 (about 1.33) gets the narrow border
        // with its default size of 7.
        if (Camera.main.aspect >= 1.5)
        {
            Wide = true;
            currentBorderCamera = wideBorderCamera;
        }
        else
        {
            Wide = false;
            currentBorderCamera = narrowBorderCamera;
        }
        Camera.main.orthographicSize = currentBorderCamera.size;
        otherCameras.ForEach(c => c.orthographicSize = currentBorderCamera.size);
    }

    private float timeDragStarted;

    void LateUpdate()
    {
        if (!currentBorderCamera.dragabled) return;

        if (Input.touchCount > 0)
        {
            var touch = Input.touches[0];
            // A drag can only start on a frame where exactly one touch exists and it has just
            // begun.
            if (Input.touches.Length == 1 && touch.phase == TouchPhase.Began)
            {
                CheckBeforeDrag(touch.position);
            }
            else if (dragging)
            {
                // A second finger ends the drag, and lifting it again does not resume dragging,
                // because the remaining touch is no longer in the Began phase.
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled || Input.touches.Length > 1)
                {
                    dragging = false;
                }
            }
            if (dragging)
                Drag(touch.position);
        }
    }

    private float dragSpeed;
    private Vector2 previousPosition;

    private bool isOverUI;

    private bool dragging;

    private void CheckBeforeDrag(Vector3 input)
    {
        isOverUI = IsPointerOverUIObject();
        var hit = Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);
        if (!isOverUI && FoundAreaCanMove(hit))
        {
            timeDragStarted = Time.time;
            dragSpeed = dragDelta;
            previousPosition = input;
            dragging = true;
        }
    }

    //returns true if mouse is over UI gameobject

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    private bool FoundAreaCanMove(RaycastHit2D hit)
    {
        // A ray that hits no collider counts as draggable. Otherwise the hit object's tag or layer
        // name must be in the lists.
        return hit.transform == null
            || tags.Contains(hit.transform.tag)
            || layers.Contains(LayerMask.LayerToName(hit.transform.gameObject.layer));
    }

    [Header("Tags & Layers")]
    [SerializeField]
    private List<string> tags;
    [SerializeField]
    private List<string> layers;

    private float lastDeltaX;
    private float lastDeltaY;

    private void Drag(Vector3 input)
    {
        // For the first 0.05 s previousPosition is not updated, so the first move after that
        // applies all the motion made so far.
        if (Time.time - timeDragStarted > 0.05f)
        {
            // Subtracting the new position from the old moves the camera against the finger. A 100
            // px swipe to the right at speed 0.0002 gives deltaX = -0.02 world units.
            float deltaX = (previousPosition.x - input.x) * dragSpeed;
            float deltaY = (previousPosition.y - input.y) * dragSpeed;
            float posX = Mathf.Clamp(transform.position.x + deltaX, currentBorderCamera.minX, currentBorderCamera.maxX);
            float posY = Mathf.Clamp(transform.position.y + deltaY, currentBorderCamera.minY, currentBorderCamera.maxY);
            transform.position = new Vector3(posX, posY, transform.position.z);
            previousPosition = input;
            // The camera slows when both deltas fall below dragDelta. With the defaults, 0.05 -
            // 0.0002 * (0.05 / 0.0002) = 0, which is then raised back to 0.0002. Larger moves add
            // dragDelta to the speed each frame until it reaches maxDragSpeed.
            if (Mathf.Abs(deltaX) < dragDelta && Mathf.Abs(deltaY) < dragDelta)
            {
                if (dragSpeed > dragDelta)
                {
                    dragSpeed -= dragDelta * (maxDragSpeed / dragDelta);
                }
                if (dragSpeed < dragDelta)
                {
                    dragSpeed = dragDelta;
                }
            }
            else if (dragSpeed < maxDragSpeed)
            {
                dragSpeed += dragDelta;
            }
            lastDeltaX = deltaX;
            lastDeltaY = deltaY;
        }
    }
}

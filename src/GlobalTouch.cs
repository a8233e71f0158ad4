/*
 * Turns screen input into calls on static callbacks. Every frame, Update picks a TouchAction from
 * the touch count and either sends a one-finger position delta to OnMove or turns the two touches'
 * positions and per-frame deltas into scaled zoom and rotate amounts for OnZoom and OnRotate. The
 * UI image's pointer-down resets a timer, and pointer-up fires OnSingleTouchUp if the press lasted
 * no longer than touchTimeThreshold. All state is static, so it is shared by every GlobalTouch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public enum TouchAction
{
    None = 0,
    SingleMove,
    SingleRotateAndZoom,
    DoubleRotateAndZoom,
}

public class GlobalTouch : Image, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler
{
    public static float touchTimeThreshold = 0.5f;//inside this time count it as "single touch" not "double touch"
    private static TouchAction CurrentTouchAction;
    private static bool isEnable = true;

    public static Func<bool> OnRaycastResult;
    public static Action<float> OnZoom;
    public static Action<float> OnRotate;
    public static Action<Vector2> OnMove;
    public static Action OnSingleTouchUp; //call when a short touch is released

    private static GlobalTouch mInstance;
    public static Vector2 lastCenterPos = Vector2.zero;
    private static Vector3 lastPos = Vector3.zero;

    private float duration = 0;

    private static float m_Bottom;

    /// <summary>
    /// Logs and stores the new action only when it differs from the current one, so each transition
    /// is logged once.
    /// </summary>
    public static void SetCurrentState(TouchAction newAction)
    {
        if (CurrentTouchAction != newAction)
        {
            Log.d(CurrentTouchAction.ToString() + " ==> " + newAction);
            CurrentTouchAction = newAction;
        }
    }

    /// <summary>
    /// Finds a GlobalTouch in the scene on first use and caches it.
    /// </summary>
    public static GlobalTouch Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = GameObject.FindObjectOfType<GlobalTouch>();
            }
            return mInstance;
        }
    }

    protected override void Start()
    {
        base.Start();
        var obj = GlobalTouch.Instance;
    }

    /// <summary>
    /// Turns multi-touch on when enabling, but never turns it off when disabling.
    /// </summary>
    public void SetEnable(bool enable)
    {
        enabled = enable;
        isEnable = enable;
        if (isEnable)
            Input.multiTouchEnabled = true;
    }

    private void Update()
    {
        // Compares the pointer height as a fraction of screen height, e.g. y 150 on a 1000-pixel
        // screen gives 0.15, so this returns when m_Bottom is 0.2. Early returns also stop the
        // press timer.
        if (!isEnable || Input.mousePosition.y / Screen.height < m_Bottom)
        {
            return;
        }
        duration += Time.deltaTime;
        Log.d("Touch count:" + Input.touchCount);
        // SingleRotateAndZoom is never chosen by touch count; once it is set through the public
        // SetCurrentState, count-based selection is skipped until the switch below resets it to
        // None.
        if (CurrentTouchAction != TouchAction.SingleRotateAndZoom)
        {
            if (Input.touchCount == 2)
            {
                SetCurrentState(TouchAction.DoubleRotateAndZoom);
            }
            else if (Input.touchCount == 1 && CurrentTouchAction != TouchAction.SingleMove)
            {
                // On the first one-finger frame, recording lastPos makes this frame's move delta
                // zero rather than a jump from an older position.
                SetCurrentState(TouchAction.SingleMove);
                lastPos = Input.mousePosition;
            }
            else if (Input.touchCount == 1)
            {
                SetCurrentState(TouchAction.SingleMove);
            }
            else
            {
                SetCurrentState(TouchAction.None);
            }
        }

        Debug.Log(CurrentTouchAction);
        switch (CurrentTouchAction)
        {
            case TouchAction.None:
                break;
            case TouchAction.SingleMove:
                // A zero lastPos, as left by OnPointerUp, counts as no previous position, so the
                // delta is zero.
                Vector2 delta = lastPos == Vector3.zero ? Vector3.zero : Input.mousePosition - lastPos;
                if (OnMove != null)
                {
                    OnMove(delta);
                }
                lastPos = Input.mousePosition;
                break;
            case TouchAction.SingleRotateAndZoom:
                if (Input.touchCount == 1)
                {
                }
                else
                {
                    SetCurrentState(TouchAction.None);
                }
                break;
            case TouchAction.DoubleRotateAndZoom:

                Touch touch1 = Input.touches[0];
                Touch touch2 = Input.touches[1];

                if (touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)
                {
                    // Called when either finger moved this frame.
                    DoublePositionToRotateAndZoom(touch1.position, touch2.position, touch1.deltaPosition, touch2.deltaPosition);
                }
                break;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Log.d("click panel down");
        duration = 0;
    }

    public static void SetArea(float bottom)
    {
        m_Bottom = bottom;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Log.d("click panel up");
        // A press of 0.3 seconds is within the 0.5 default and fires the callback; longer presses
        // do not.
        if (OnSingleTouchUp != null && duration <= touchTimeThreshold)
            OnSingleTouchUp();
        lastPos = Vector3.zero;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
    }


    /// <summary>
    /// The rotate factor scales degrees by about 1.57. With both minimums at 0, any nonzero change
    /// passes.
    /// </summary>
    private const float pinchTurnRatio = Mathf.PI / 2;
    private const float minTurnAngle = 0;
    private const float pinchRatio = 0.01f;
    private const float minPinchDistance = 0f;

    //these 4 values are the outputs
    public static float turnAngleDelta;// rotation angle delta

    public static float turnAngle;// rotation angle
    public static float pinchDistanceDelta;// zoom delta

    public static float pinchDistance;// zoom

    // 向量与水平坐标角度值
    private static float Angle(Vector2 pos1, Vector2 pos2)
    {
        Vector2 from = pos2 - pos1;
        Vector2 to = new Vector2(1, 0);

        float angle = Vector2.Angle(from, to);
        Vector3 cross = Vector3.Cross(from, to);

        if (cross.z > 0)
        {
            angle = 360f - angle;
        }

        return angle;
    }

    private static void DoublePositionToRotateAndZoom(Vector2 pos1, Vector2 pos2, Vector2 deltaPos1, Vector2 deltaPos2)
    {
        // Example: touches at (0,0) and (100,0), the second having moved (10,0), give distances
        // 100 and 90, a delta of 10, and OnZoom(0.1).
        pinchDistance = Vector2.Distance(pos1, pos2);
        var lastPinchDistance = Vector2.Distance(pos1 - deltaPos1, pos2 - deltaPos2);
        pinchDistanceDelta = pinchDistance - lastPinchDistance;
        if (Mathf.Abs(pinchDistanceDelta) > minPinchDistance)
        {
            pinchDistanceDelta = pinchDistanceDelta * pinchRatio;
            OnZoom(pinchDistanceDelta);
        }
        else
        {
            // Reached only when the distance did not change, and it also clears pinchDistance.
            pinchDistance = pinchDistanceDelta = 0;
        }

        turnAngle = Angle(pos1, pos2);
        var lastTurnAngle = Angle(pos1 - deltaPos1, pos2 - deltaPos2);
        // DeltaAngle takes the shortest signed turn across the wrap, e.g. from 350 to 10 gives 20,
        // not -340, which is then scaled to about 31.4.
        turnAngleDelta = Mathf.DeltaAngle(lastTurnAngle, turnAngle);
        if (Mathf.Abs(turnAngleDelta) > minTurnAngle)
        {
            turnAngleDelta = turnAngleDelta * pinchTurnRatio;
            OnRotate(turnAngleDelta);
        }
        else
        {
            turnAngle = turnAngleDelta = 0;
        }
    }
}

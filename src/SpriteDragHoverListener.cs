/*
 * Turns the colliders found under a dragged sprite into hover and drop events against a list of
 * target colliders. Start hooks the SpriteDrag on the same object to report picks. OnHover and
 * OnDrop receive the colliders currently under the drag, and OnHoverOut ends a hover.
 * _hoveringCollider carries the hovered target between calls, so enter, stay and exit can be told
 * apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpriteDragHoverListener : MonoBehaviour
{
    protected GameObject tool;
    protected bool _isInTargetArea = false;
    protected Collider2D _hoveringCollider = null;

    /// <summary>
    /// Every event passes this object first; the two-argument events also pass the target's object.
    /// </summary>
    public HoveCallBack callBack = new HoveCallBack();
    [Serializable]
    public class HoveCallBack
    {
        public UnityEventExt2 OnHoverInEvent = new UnityEventExt2();//划过target
        public UnityEventExt1 OnHoverOutEvent = new UnityEventExt1();//划过非target
        public UnityEventExt1 OnPickEvent = new UnityEventExt1();
        public UnityEventExt1 OnDropEvent = new UnityEventExt1();
        public UnityEventExt2 OnHoverEnterEvent = new UnityEventExt2();//进入target
        public UnityEventExt2 OnHoverExitEvent = new UnityEventExt2();//离开target
        public UnityEventExt2 OnDropInEvent = new UnityEventExt2();
        public UnityEventExt1 OnDropOutEvent = new UnityEventExt1();
    }
    public Collider2D[] specifiedTargets = new Collider2D[0];
    protected List<Collider2D> _specifiedTargets = new List<Collider2D>();
    /// <summary>
    /// Counts removal requests, even when the collider was not in the list.
    /// </summary>
    protected int removedSpecifiedTargetCount = 0;
    public int RemovedSpecifiedTargetCount { get { return removedSpecifiedTargetCount; } }


    void Start()
    {
        // Requires a SpriteDrag on this object; the pick event fires with the dragged object when
        // a drag begins.
        tool = gameObject;
        SpriteDrag dragTemp = GetComponent<SpriteDrag>();
        dragTemp.OnBeginDragAction += (obj) =>
        {
            callBack.OnPickEvent.Invoke(obj.gameObject);
        };
        // Inspector entries are appended, so targets added through addSpecifiedTarget before Start
        // are kept.
        foreach (var item in specifiedTargets)
        {
            _specifiedTargets.Add(item);
        }
    }

    public void addSpecifiedTarget(Collider2D target)
    {
        _specifiedTargets.Add(target);
    }

    public void removeSpecifiedTarget(GameObject obj)
    {
        var col = obj.GetComponent<Collider2D>();
        if (col)
        {
            _specifiedTargets.Remove(col);
            removedSpecifiedTargetCount++;
        }
    }
    public void removeSpecifiedTarget(Collider2D target)
    {
        _specifiedTargets.Remove(target);
        removedSpecifiedTargetCount++;
    }

    public int specifiedTargetCount()
    {
        return _specifiedTargets.Count;
    }
    protected void OnHover(Collider2D[] cols)
    {
        onTouchMove(cols);
    }
    protected void OnHover(GameObject go)
    {
    }
   
    
    protected void OnDrop(GameObject go)
    {
    }
    void onTouchMove(Collider2D[] cols)
    {
        // Only the first collider in cols that is a target counts, so the order of cols decides
        // which of several overlapping targets is hovered.
        Collider2D hoveredSpecifiedTarget = null;
        foreach (var item in cols)
        {
            if (isSpecifiedTarget(item))
            {
                hoveredSpecifiedTarget = item;
                break;
            }
        }
        // Enter fires when nothing was hovered or the target changed, and moving straight from one
        // target to another fires no exit for the old one. The same target again fires the in
        // event. With no target under the drag nothing fires here, and the old target stays
        // hovered until OnHoverOut.
        if (hoveredSpecifiedTarget)
        {
            if (_hoveringCollider == null)
            {
                _hoveringCollider = hoveredSpecifiedTarget;
                callBack.OnHoverEnterEvent.Invoke(tool, hoveredSpecifiedTarget.gameObject);
                Debug.Log("OnHoverEnterEvent");
            }
            else if (_hoveringCollider == hoveredSpecifiedTarget)
            {
                callBack.OnHoverInEvent.Invoke(tool, hoveredSpecifiedTarget.gameObject);
            }
            else
            {
                _hoveringCollider = hoveredSpecifiedTarget;
                callBack.OnHoverEnterEvent.Invoke(tool, hoveredSpecifiedTarget.gameObject);
                Debug.Log("OnHoverEnterEvent");
            }
        }
    }
    protected void OnHoverOut()
    {
        // With a target hovered this reports leaving it and forgets it; otherwise it reports a
        // hover outside any target.
        if (_hoveringCollider != null)
        {
            callBack.OnHoverExitEvent.Invoke(tool, _hoveringCollider.gameObject);
            _hoveringCollider = null;
            Debug.Log("OnHoverExitEvent");
        }
        else
        {
            callBack.OnHoverOutEvent.Invoke(tool);
        }
    }
    protected void OnDrop(Collider2D[] cols)
    {
        // A drop always ends the hover without an exit event and always fires the plain drop event
        // before the others.
        _isInTargetArea = false;
        _hoveringCollider = null;
        callBack.OnDropEvent.Invoke(tool);

        // At most one drop-in event fires, for the first target in cols.
        foreach (var item in cols)
        {
            if (isSpecifiedTarget(item))
            {
                callBack.OnDropInEvent.Invoke(tool, item.gameObject);
                Debug.Log("OnDropInEvent");
                break;
            }
        }
        // Drop-out fires only when nothing at all is under the drop; colliders that are not
        // targets fire neither drop-in nor drop-out.
        if (cols.Length == 0)
        {
            callBack.OnDropOutEvent.Invoke(tool);
            Debug.Log("OnDropOutEvent");
        }
    }

    /// <summary>
    /// Linear search by Unity equality over the current target list.
    /// </summary>
    protected bool isSpecifiedTarget(Collider2D col)
    {
        bool result = false;
        foreach (var item in _specifiedTargets)
        {

            if (col == item)
            {
                result = true;
                break;
            }
        }
        return result;
    }

}

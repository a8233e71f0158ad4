/*
 * Lets the player drag this sprite with the pointer. A press on the sprite's collider picks it up
 * (OnBeginDragAction); while the pointer is held the sprite follows it, keeping the spot where it
 * was grabbed under the pointer (OnDragAction every frame); the release drops it. A drop counts
 * when no target is set or the pointer is over the target, and then OnEndDragAction runs. A
 * handler that uses the tool up turns the drag off (enabled = false); a sprite whose drag is still
 * on after a drop, or that was dropped away from the target, moves back to where the drag began
 * and OnTweenBackAction runs when it is back. Of several draggable sprites under the pointer only
 * the one drawn on top (highest sortingOrder) is picked up, and nothing is picked up while
 * UIManager.IsLocked. While dragging it sends OnHover (the other colliders under the pointer) or
 * OnHoverOut to the sprite's components, and OnDrop with those colliders on release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpriteDrag : MonoBehaviour
{
    /// <summary>
    /// Where a drop counts; left empty, a drop anywhere counts.
    /// </summary>
    public Collider2D target;
    public float tweenBackTime = 0.3f;

    public Action<SpriteDrag> OnBeginDragAction;
    public Action<SpriteDrag> OnDragAction;
    public Action<SpriteDrag> OnEndDragAction;
    public Action<SpriteDrag> OnTweenBackAction;

    private static readonly List<SpriteDrag> m_drags = new List<SpriteDrag>();
    /// <summary>
    /// The frame whose press picked a sprite up, so one press never picks up two.
    /// </summary>
    private static int m_pressFrame = -1;
    private static SpriteDrag m_pressOwner;

    private bool m_isDragging;
    private Vector3 m_originPos;
    private Vector3 m_grabOffset;
    private Tween m_backTween;

    void OnEnable()
    {
        m_drags.Add(this);
    }

    void OnDisable()
    {
        m_drags.Remove(this);
        m_isDragging = false;
    }

    void Update()
    {
        if (!m_isDragging)
        {
            if (Input.GetMouseButtonDown(0) && !UIManager.IsLocked && !PressTaken() && TopmostUnder(m_drags, PointerWorldPos()) == this)
            {
                BeginDrag();
            }
            return;
        }
        if (Input.GetMouseButton(0))
        {
            Drag();
        }
        else
        {
            EndDrag();
        }
    }

    private void BeginDrag()
    {
        if (m_backTween != null)
        {
            m_backTween.Kill();
            m_backTween = null;
        }
        m_isDragging = true;
        m_pressFrame = Time.frameCount;
        m_pressOwner = this;
        m_originPos = transform.position;
        Vector3 pointer = PointerWorldPos();
        m_grabOffset = new Vector3(m_originPos.x - pointer.x, m_originPos.y - pointer.y, 0);
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this);
        }
    }

    private void Drag()
    {
        Vector3 pointer = PointerWorldPos();
        transform.position = new Vector3(pointer.x + m_grabOffset.x, pointer.y + m_grabOffset.y, transform.position.z);
        if (OnDragAction != null)
        {
            OnDragAction(this);
        }
        // A SpriteDragHoverListener on the sprite hears what the drag is over, or that it is over nothing.
        Collider2D[] under = CollidersUnder();
        if (under.Length > 0)
        {
            SendMessage("OnHover", under, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            SendMessage("OnHoverOut", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void EndDrag()
    {
        m_isDragging = false;
        SendMessage("OnDrop", CollidersUnder(), SendMessageOptions.DontRequireReceiver);
        bool onTarget = target == null || target.OverlapPoint(PointerWorldPos());
        if (onTarget && OnEndDragAction != null)
        {
            OnEndDragAction(this);
        }
        // The handler turns the drag off when the tool is used; otherwise the tool goes back.
        if (!onTarget || (enabled && gameObject.activeInHierarchy))
        {
            TweenBack();
        }
    }

    private void TweenBack()
    {
        m_backTween = transform.DOMove(m_originPos, tweenBackTime).OnComplete(() =>
        {
            m_backTween = null;
            if (OnTweenBackAction != null)
            {
                OnTweenBackAction(this);
            }
        });
    }

    /// <summary>
    /// The other colliders under the pointer.
    /// </summary>
    private Collider2D[] CollidersUnder()
    {
        Collider2D own = GetComponent<Collider2D>();
        return Array.FindAll(Physics2D.OverlapPointAll(PointerWorldPos()), col => col != own);
    }

    /// <summary>
    /// Of the sprites given, the enabled one under the point that is drawn on top (highest
    /// sortingOrder); the earlier one wins a tie. SpriteTouch picks its press the same way.
    /// </summary>
    internal static T TopmostUnder<T>(List<T> sprites, Vector2 point) where T : Component
    {
        // A destroyed sprite is dropped here in case it was never disabled.
        sprites.RemoveAll(item => item == null);
        T topmost = null;
        foreach (T sprite in sprites)
        {
            if (IsUnder(sprite, point) && (topmost == null || SortingOrder(sprite) > SortingOrder(topmost)))
            {
                topmost = sprite;
            }
        }
        return topmost;
    }

    internal static bool IsUnder(Component sprite, Vector2 point)
    {
        Collider2D col = sprite.GetComponent<Collider2D>();
        return col != null && col.enabled && col.OverlapPoint(point);
    }

    private static int SortingOrder(Component sprite)
    {
        SpriteRenderer render = sprite.GetComponent<SpriteRenderer>();
        return render != null ? render.sortingOrder : 0;
    }

    private static bool PressTaken()
    {
        return m_pressOwner != null && m_pressFrame == Time.frameCount;
    }

    internal static Vector3 PointerWorldPos()
    {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }
}

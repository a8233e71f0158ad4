/*
 * Turns a press on this sprite's collider into events: onDown when the pointer goes down over it,
 * onUp when that press is released wherever the pointer is, and onClick when it is released still
 * over the collider. A scene binds the steps' OnClickSingle(GameObject) to onClick. Of several
 * touchable sprites under the pointer only the one drawn on top (highest sortingOrder) takes the
 * press, and no press is taken while UIManager.IsLocked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpriteTouch : MonoBehaviour
{
    [SerializeField]
    protected UnityEvent m_onDown = new UnityEvent();
    public UnityEvent onDown { get { return m_onDown; } }

    [SerializeField]
    protected UnityEvent m_onUp = new UnityEvent();
    public UnityEvent onUp { get { return m_onUp; } }

    [SerializeField]
    protected UnityEvent m_onClick = new UnityEvent();
    public UnityEvent onClick { get { return m_onClick; } }

    private static readonly List<SpriteTouch> m_touches = new List<SpriteTouch>();
    /// <summary>
    /// The frame whose press was taken, so one press never goes to two sprites.
    /// </summary>
    private static int m_pressFrame = -1;
    private static SpriteTouch m_pressOwner;

    private bool m_isDown;

    void OnEnable()
    {
        m_touches.Add(this);
    }

    void OnDisable()
    {
        m_touches.Remove(this);
        m_isDown = false;
    }

    void Update()
    {
        if (!m_isDown)
        {
            if (Input.GetMouseButtonDown(0) && !UIManager.IsLocked && !PressTaken() && SpriteDrag.TopmostUnder(m_touches, SpriteDrag.PointerWorldPos()) == this)
            {
                m_isDown = true;
                m_pressFrame = Time.frameCount;
                m_pressOwner = this;
                m_onDown.Invoke();
            }
            return;
        }
        if (!Input.GetMouseButton(0))
        {
            m_isDown = false;
            bool over = SpriteDrag.IsUnder(this, SpriteDrag.PointerWorldPos());
            m_onUp.Invoke();
            if (over)
            {
                m_onClick.Invoke();
            }
        }
    }

    private static bool PressTaken()
    {
        return m_pressOwner != null && m_pressFrame == Time.frameCount;
    }
}

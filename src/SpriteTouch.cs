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

    private static readonly List<SpriteTouch> s_touches = new List<SpriteTouch>();
    /// <summary>
    /// The frame whose press was taken, so one press never goes to two sprites.
    /// </summary>
    private static int s_pressFrame = -1;
    private static SpriteTouch s_pressOwner;

    private bool m_isDown;

    void OnEnable()
    {
        s_touches.Add(this);
    }

    void OnDisable()
    {
        s_touches.Remove(this);
        m_isDown = false;
    }

    void Update()
    {
        if (!m_isDown)
        {
            if (Input.GetMouseButtonDown(0) && !UIManager.IsLocked && !PressTaken() && SpriteDrag.TopmostUnder(s_touches, SpriteDrag.PointerWorldPos()) == this)
            {
                m_isDown = true;
                s_pressFrame = Time.frameCount;
                s_pressOwner = this;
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
        return s_pressOwner != null && s_pressFrame == Time.frameCount;
    }
}

/*
 * Moves this object round an ellipse while the component is enabled: a spoon stirring in a bowl,
 * a griddle being shaken. The path starts at the position the object had when the component was
 * enabled, and disabling the component puts the object back there.
 */
using UnityEngine;

public class EllipseLinearAction : MonoBehaviour
{
    public float radiusX = 0.5f;
    public float radiusY = 0.25f;
    /// <summary>
    /// Degrees of the ellipse per second; 360 is one round a second, a negative value turns the
    /// other way.
    /// </summary>
    public float speed = 360f;

    private Vector3 m_startPos;
    private float m_angle;

    void OnEnable()
    {
        m_startPos = transform.localPosition;
        m_angle = 0;
    }

    void Update()
    {
        m_angle += speed * Time.deltaTime;
        float rad = m_angle * Mathf.Deg2Rad;
        // At angle 0 the offset is zero, so the object leaves its start point without a jump.
        transform.localPosition = m_startPos + new Vector3(radiusX * (Mathf.Cos(rad) - 1f), radiusY * Mathf.Sin(rad), 0);
    }

    void OnDisable()
    {
        transform.localPosition = m_startPos;
    }
}

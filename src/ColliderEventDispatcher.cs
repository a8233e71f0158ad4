/*
 * Sends pointer input to the IColliderEvent components of the 2D collider under the pointer: a
 * press calls OnPointDown on the topmost collider under it, every frame the press is held calls
 * OnPointDragHandler with the pointer's screen position, and the release calls OnPointUpHandler.
 * One dispatcher in a scene serves every collider. No press is taken while UIManager.IsLocked.
 */
using UnityEngine;

public class ColliderEventDispatcher : MonoBehaviour
{
    private IColliderEvent[] m_pressed;

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && !UIManager.IsLocked)
        {
            Collider2D[] cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (cols.Length > 0)
            {
                m_pressed = cols[0].GetComponents<IColliderEvent>();
                foreach (IColliderEvent handler in m_pressed)
                {
                    handler.OnPointDown();
                }
            }
        }
        else if (m_pressed != null && Input.GetMouseButton(0))
        {
            foreach (IColliderEvent handler in m_pressed)
            {
                handler.OnPointDragHandler(Input.mousePosition);
            }
        }
        else if (m_pressed != null)
        {
            foreach (IColliderEvent handler in m_pressed)
            {
                handler.OnPointUpHandler();
            }
            m_pressed = null;
        }
    }
}

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Slot that only response to mouse click event. Will not call drag events.
/// </summary>
public class ClickableSlot : MonoBehaviour,IColliderEvent
{
    public UnityEvent OnClick;

    public void OnPointDown()
    {
        OnClick.Invoke();
    }

    public void OnPointDragHandler(Vector3 mouseScreenPos)
    {
    }
    
    public void OnPointUpHandler()
    {
    }
}

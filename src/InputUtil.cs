using UnityEngine.EventSystems;

public class InputUtil
{
    /// <summary>
    /// True when the pointer is over a UI element, so a tap there is not also handled by the scene.
    /// </summary>
    public static bool CheckMouseOnUI()
    {
        if (EventSystem.current != null)
        {
            return EventSystem.current.IsPointerOverGameObject();
        }
        return false;
    }
}

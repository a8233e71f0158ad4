using UnityEngine;

/// <summary>
/// Pointer events for an object with a 2D collider; ColliderEventDispatcher calls them for the
/// collider under the pointer.
/// </summary>
public interface IColliderEvent
{
    void OnPointDown();

    void OnPointDragHandler(Vector3 mouseScreenPos);

    void OnPointUpHandler();
}

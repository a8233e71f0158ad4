using UnityEngine;

/// <summary>
/// The screen's size in world units as seen by the main orthographic camera.
/// </summary>
public class Native2dScreenUtil
{
    public static float GetScreenHeight()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return 0f;
        }
        return camera.orthographicSize * 2f;
    }

    public static float GetScreenWidth()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return 0f;
        }
        return camera.orthographicSize * 2f * camera.aspect;
    }
}

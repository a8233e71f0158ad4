/*
 * Geometry helpers: RandomRectArea offsets a point by a random amount within each axis range, and
 * RectTransformToScreenSpace turns a UI rect's four world corners into a pixel rectangle clamped
 * to the screen.
 */
using UnityEngine;

public static class Extension
{
    public static Vector3 RandomRectArea(this Vector3 center, float xmin, float xmax, float ymin, float ymax)
    {
        return center + new Vector3(Random.Range(xmin, xmax), Random.Range(ymin, ymax));
    }

    public static Rect RectTransformToScreenSpace(this RectTransform transform, Camera camera)
    {
        Vector3[] worldCorners = new Vector3[4];
        transform.GetWorldCorners(worldCorners);

        //Convert to ScreenSpace coords 
        Vector2 ssMin = new Vector2(Screen.width, Screen.height);
        // Min starts at the screen size and max at zero, so the first corner sets both.
        Vector2 ssMax = Vector2.zero;
        for (int i = 0; i < worldCorners.Length; i++)
        {
            Vector3 screenCoord = camera.WorldToScreenPoint(worldCorners[i]);
            if (screenCoord.x < ssMin.x)
            {
                ssMin.x = screenCoord.x;
            }
            if (screenCoord.y < ssMin.y)
            {
                ssMin.y = screenCoord.y;
            }
            if (screenCoord.x > ssMax.x)
            {
                ssMax.x = screenCoord.x;
            }
            if (screenCoord.y > ssMax.y)
            {
                ssMax.y = screenCoord.y;
            }
        }

        // Clamping keeps the rect on screen, e.g. corners spanning x -20 to 500 give x 0 and width
        // 500.
        ssMin.x = Mathf.Max(ssMin.x, 0);
        ssMin.y = Mathf.Max(ssMin.y, 0);

        ssMax.x = Mathf.Min(ssMax.x, Screen.width);
        ssMax.y = Mathf.Min(ssMax.y, Screen.height);

        return new Rect(ssMin.x, ssMin.y, (ssMax - ssMin).x, (ssMax - ssMin).y);
    }
}

using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves a scroll list's content so that it starts at the left edge of its view.
/// </summary>
public class ScrollRectHelper
{
    private static ScrollRectHelper inst;

    public static ScrollRectHelper instance
    {
        get
        {
            if (inst == null)
            {
                inst = new ScrollRectHelper();
            }
            return inst;
        }
    }

    /// <summary>
    /// Slides content over time seconds until its left edge meets view's left edge; a time of 0
    /// moves it at once.
    /// </summary>
    public void ScrollToLeft(RectTransform view, RectTransform content, float time = 0.5f)
    {
        Vector3[] viewCorners = new Vector3[4];
        Vector3[] contentCorners = new Vector3[4];
        view.GetWorldCorners(viewCorners);
        content.GetWorldCorners(contentCorners);

        // The corners are in world units; anchoredPosition is in the units of content's parent.
        float scale = content.parent != null ? content.parent.lossyScale.x : 1f;
        if (Mathf.Approximately(scale, 0f))
        {
            return;
        }
        float x = content.anchoredPosition.x + (viewCorners[0].x - contentCorners[0].x) / scale;

        if (time > 0f)
        {
            content.DOAnchorPosX(x, time);
        }
        else
        {
            content.anchoredPosition = new Vector2(x, content.anchoredPosition.y);
        }
    }
}

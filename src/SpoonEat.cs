/*
 * Erases part of a painted surface at each spoon touch, then checks the percentage
 * CaculateTransparentPercent reports. Below eatDonePercent it raises onEateDone and sets enableEat
 * false.
 */
using System;
using UnityEngine;

public class SpoonEat : MonoBehaviour
{
    public RenderTexturePainter painter;
    public ScreenCaptureRect screenCaptureRect;
    public bool enableEat = true;
    /// <summary>
    /// Threshold on the measured percentage, e.g. 0.10 means eating is done below 10.
    /// </summary>
    [Range(0.01f, 0.5f)]
    public float eatDonePercent = 0.10f;

    public event System.Action onEateDone;

    /// <summary>
    /// Divides by the painter's x scale, e.g. brush 1 on a painter scaled 2 becomes 0.5, so the
    /// mark keeps its world size; it runs only once.
    /// </summary>
    void Start()
    {
        //获得适应object scale的brushScale
        painter.brushScale = painter.brushScale * (1 / painter.transform.localScale.x);
    }
    void caculatePercent()
    {
        var percent = screenCaptureRect.CaculateTransparentPercent(gameObject.name);
        Debug.Log(percent.ToString());
        if (percent < eatDonePercent)
        {
            if (onEateDone != null)
            {
                onEateDone.Invoke();
            }

            enableEat = false;
        }
    }

    public void ClearPainter()
    {
        painter.ClearCanvas();
    }
    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// Draws one dab and ends the stroke before measuring, so every touch is checked on its own.
    /// </summary>
    public void Spoon(Vector3 pos)
    {
        if (painter && enableEat)
        {
            painter.ClickDraw(pos, null, null, painter.brushScale);
            painter.EndDraw();
            caculatePercent();
        }
    }
}

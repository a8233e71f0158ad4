/*
 * Captures a screen rectangle of what renderCamera sees while chosen objects are moved onto the
 * "ScreenShot" layer. It then hands the texture to optional sprite and painter outputs and can
 * measure how much of it is opaque. Capture saves each target's layer, moves its whole hierarchy,
 * calls CaptureToOutputs to pick the rectangle and render, then restores the layers.
 * CaptureToOutputs takes the rectangle either from two child markers of m_camereZone or from a
 * fixed-size box centred on this object.
 * The first capture after a reset also rescales every output not rescaled before, tracked by
 * scaleOnce and _scaledOutputs. Each capture replaces the texture and sprites of the one before it,
 * which are destroyed; ClearAllCaptureTarget leaves the last capture to its outputs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class ScreenCaptureRect : MonoBehaviour
{
    public Vector2 captureOffset = Vector2.zero;
    public Vector2 captureSize = new Vector2(0.5f, 0.5f);
    public Camera renderCamera;
    public string screenShotLayer = "ScreenShot";
    /// <summary>
    /// When set and active, its first child marks the top-left corner and its second child the
    /// bottom-right corner of the capture area, both converted to screen space.
    /// </summary>
    public GameObject m_camereZone;

    public RenderTexturePainter outPutPainter;
    public SpriteRenderer outPutSprite;
    public RenderTexturePainter[] outPutPainters;
    public SpriteRenderer[] outPutSprites;
    protected SpriteRenderer defaultRender;

    public Transform[] captureList;
    protected List<Transform> _captureList = new List<Transform>();
    protected List<int> _captureListLayer = new List<int>();
    /// <summary>
    /// Baseline opaque-pixel counts, keyed by strings the caller chooses; the first measurement
    /// under a key becomes its baseline.
    /// </summary>
    protected Dictionary<string, int> _alphaDic = new Dictionary<string, int>();

    /// <summary>
    /// Set after the first capture so outputs are rescaled only once, since each rescale multiplies
    /// the current scale; ClearAllCaptureTarget clears it so the next capture rescales the outputs
    /// assigned since, while _scaledOutputs keeps an output from being rescaled twice.
    /// </summary>
    bool scaleOnce = false;
    protected HashSet<Transform> _scaledOutputs = new HashSet<Transform>();
    protected List<Object> _lastCapture = new List<Object>();
    void Start()
    {
        // The inspector array replaces the working list, so targets added through AddCaptureTarget
        // before Start are dropped.
        if (captureList != null)
        {
            _captureList = captureList.ToList();
        }
    }

    public void AddCaptureTarget(Transform target)
    {
        _captureList.Add(target);
    }

    public void ClearAllCaptureTarget()
    {
        scaleOnce = false;
        _lastCapture.Clear();
        _captureList.RemoveAll((capture) => { return true; });
    }

    public Texture2D Capture()
    {
        // With no targets nothing is rendered and the caller gets null.
        if (_captureList.Count == 0)
        {
            return null;
        }
        // Layers are stored in the same order as _captureList so the restore loop can match them
        // by index; the list must not change between the two loops. Only each root's layer is
        // saved, so on restore every child takes its root's layer.
        _captureListLayer.Clear();
        for (int i = 0; i < _captureList.Count; i++)
        {
            Transform target = _captureList[i];
            _captureListLayer.Add(target.gameObject.layer);
            setLayer(target, LayerMask.NameToLayer(screenShotLayer));
        }
        var tex = CaptureToOutputs();
        for (int i = 0; i < _captureList.Count; i++)
        {
            Transform target = _captureList[i];
            setLayer(target, _captureListLayer[i]);
        }
        return tex;
    }



    /// <summary>
    /// Needs at least one capture target. Counts pixels with alpha above 0.001 in a fresh capture.
    /// The first call for a key stores that count and returns 1; later calls divide the new count
    /// by the stored one, e.g. 2000 first and 500 now gives 0.25. A stored count of 0 makes later
    /// results infinite or NaN under float division.
    /// </summary>
    public float CaculateTransparentPercent(string key)
    {
        var tex = Capture();
        int alphaCount = 0;
        for (int i = 0; i < tex.width; i++)
        {
            for (int j = 0; j < tex.height; j++)
            {
                if (tex.GetPixel(i, j).a > 0.001f)
                {
                    alphaCount++;
                }
            }
        }

        if (!_alphaDic.ContainsKey(key))
        {
            _alphaDic[key] = alphaCount;
            Debug.Log("alphaCount: " + alphaCount);
            return 1f;
        }
        else
        {
            Debug.Log("alphaCount: " + alphaCount);
            return (float)alphaCount / (float)_alphaDic[key];
        }
    }


    public void ClearTransparentPercent(string key)
    {
        _alphaDic.Remove(key);
    }

    public void ClearAllTransparentPercent()
    {
        _alphaDic.Clear();
        _alphaDic = new Dictionary<string, int>();
    }

    /// <summary>
    /// Applies the layer to this object and, through recursion, to every descendant.
    /// </summary>
    private void setLayer(Transform parent, int index)
    {
        parent.gameObject.layer = index;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            child.gameObject.layer = index;
            setLayer(child, index);
        }
    }

    private Texture2D CaptureToOutputs()
    {
        // captureSize is scaled by 100 into pixels, so the default 0.5 by 0.5 becomes a 50 by 50
        // pixel box.
        Vector2 captureSizePixel = captureSize * 100f;
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        if (m_camereZone && m_camereZone.activeSelf)
        {
            Vector3 capturePos = m_camereZone.transform.GetChild(0).position;
            Vector3 capturePos2 = m_camereZone.transform.GetChild(1).position;
            capturePos = renderCamera.WorldToScreenPoint(capturePos);
            capturePos2 = renderCamera.WorldToScreenPoint(capturePos2);

            // Screen y grows upward, so the rectangle starts at child 0's x and child 1's y; child
            // 0 at (100, 500) and child 1 at (400, 200) give x 100, y 200, width 300, height 300.
            rect.x = capturePos.x;
            rect.y = capturePos2.y;
            rect.width = capturePos2.x - capturePos.x;
            rect.height = capturePos.y - capturePos2.y;
        }
        else
        {
            // The box is centred on this object's screen position and shifted by captureOffset in
            // pixels; at (300, 400) with a 50 by 50 box and no offset the rectangle starts at
            // (275, 375).
            Vector3 capturePos = renderCamera.WorldToScreenPoint(transform.position);
            rect.x = capturePos.x - captureSizePixel.x / 2f + captureOffset.x;
            rect.y = capturePos.y - captureSizePixel.y / 2f + captureOffset.y;
            rect.size = captureSizePixel;
        }
        var tex = CaptureCamera(renderCamera, rect);
        foreach (var o in _lastCapture)
        {
            Destroy(o);
        }
        _lastCapture.Clear();
        _lastCapture.Add(tex);
        if (outPutSprites != null)
        {
            // Sprites use a centred pivot at 100 pixels per unit, the same 100 that appears in the
            // scale factor below.
            var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            _lastCapture.Add(sprite);
            foreach (var op in outPutSprites)
            {
                op.sprite = sprite;
                if (!scaleOnce && _scaledOutputs.Add(op.transform))
                {
                    var scale = op.transform.localScale;
                    scale.x *= Native2dScreenUtil.GetScreenWidth() * 100f / Screen.width;
                    scale.y *= Native2dScreenUtil.GetScreenHeight() * 100f / Screen.height;
                    op.transform.localScale = scale;
                }
            }

        }
        if (outPutSprite != null)
        {
            var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            _lastCapture.Add(sprite);
            outPutSprite.sprite = sprite;
            if (!scaleOnce && _scaledOutputs.Add(outPutSprite.transform))
            {
                var scale = outPutSprite.transform.localScale;
                scale.x *= Native2dScreenUtil.GetScreenWidth() * 100f / Screen.width;
                scale.y *= Native2dScreenUtil.GetScreenHeight() * 100f / Screen.height;
                outPutSprite.transform.localScale = scale;
            }
        }
        if (outPutPainters != null)
        {
            foreach (var op in outPutPainters)
            {
                op.sourceTexture = tex;
                if (!scaleOnce && _scaledOutputs.Add(op.transform))
                {
                    var scale = op.transform.localScale;
                    scale.x *= Native2dScreenUtil.GetScreenWidth() * 100f / Screen.width;
                    scale.y *= Native2dScreenUtil.GetScreenHeight() * 100f / Screen.height;
                    op.transform.localScale = scale;
                }
            }
        }
        if (outPutPainter != null)
        {
            outPutPainter.sourceTexture = tex;
            if (!scaleOnce && _scaledOutputs.Add(outPutPainter.transform))
            {
                var scale = outPutPainter.transform.localScale;
                scale.x *= Native2dScreenUtil.GetScreenWidth() * 100f / Screen.width;
                scale.y *= Native2dScreenUtil.GetScreenHeight() * 100f / Screen.height;
                outPutPainter.transform.localScale = scale;
            }
        }
        // Later captures skip every block guarded by scaleOnce until ClearAllCaptureTarget resets
        // it.
        scaleOnce = true;
        return tex;
    }

    void TestOutPutSprite()
    {

    }

    /// <summary>
    /// Renders the camera into a temporary full-screen render texture cleared to transparent white,
    /// then reads only rect out of it, so pixels the camera did not draw keep alpha 0 for the
    /// opacity count.
    /// </summary>
    Texture2D CaptureCamera(Camera camera, Rect rect)
    {
        // 创建一个RenderTexture对象 
        Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
        RenderTexture rt = new RenderTexture((int)screenRect.width, (int)screenRect.height, 0);
        // 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机
        Graphics.SetRenderTarget(rt);
        GL.Clear(true, true, new Color(1f, 1f, 1f, 0f));
        RenderTexture.active = null;
        camera.targetTexture = rt;
        camera.Render();
        // 激活这个rt, 并从中中读取像素。
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
        screenShot.ReadPixels(rect, 0, 0, false);// 注：这个时候，它是从RenderTexture.active中读取像素  

        // 如果压缩
        screenShot.Compress(false);
        screenShot.Apply();
        // 重置相关参数，以使用camera继续在屏幕上显示
        camera.targetTexture = null;
        RenderTexture.active = null;
        // The render texture is destroyed at once, so only the returned Texture2D outlives this
        // call and the caller holds it.
        GameObject.DestroyImmediate(rt);

        return screenShot;
    }

    /// <summary>
    /// Reads rect straight from whichever render target is currently active, without rendering any
    /// camera.
    /// </summary>
    private Texture2D Capture(Rect rect)
    {
        // 初始化Texture2D图片大小  
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
        // 这个是截取的屏幕范围  
        screenShot.ReadPixels(rect, 0, 0, false);
        // 保存到texture中  
        screenShot.Apply();
        return screenShot;
    }

}

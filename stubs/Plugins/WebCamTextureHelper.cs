// Stand-in for the webcam helper plugin (WebCamTextureHelper), not the real plugin: it starts the
// engine stand-in's WebCamTexture (a device giving blank frames) for the requested camera and size,
// and raises onInitialized once the first frame has come.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class WebCamTextureHelper : MonoBehaviour
{
    public int requestWidth = 640;
    public int requestHeight = 480;
    public bool requestIsFrontFacing;

    /// <summary>Raised when the camera gives its first frame; the scene binds its OnInit here.</summary>
    public UnityEvent onInitialized = new UnityEvent();

    string m_DeviceName;
    bool m_IsFrontFacing;
    WebCamTexture m_Texture;

    /// <summary>
    /// How the preview shows the frames: odd when they need no quarter turn (the stand-in device never
    /// turns them), plus 2 when they are mirrored, as a front camera's are.
    /// </summary>
    public int FlipCode => 1 + (m_IsFrontFacing ? 2 : 0);

    /// <summary>Starts the camera with the current request.</summary>
    public void Init()
    {
        Init(m_DeviceName, requestWidth, requestHeight, requestIsFrontFacing);
    }

    /// <summary>
    /// Stops any running camera, then starts the named device, or when the name is empty the first
    /// device facing as asked, else the first device.
    /// </summary>
    public void Init(string deviceName, int requestWidth, int requestHeight, bool requestIsFrontFacing)
    {
        Dispose();
        m_DeviceName = deviceName;
        this.requestWidth = requestWidth;
        this.requestHeight = requestHeight;
        this.requestIsFrontFacing = requestIsFrontFacing;

        var devices = WebCamTexture.devices;
        int chosen = -1;
        for (int i = 0; i < devices.Length && chosen < 0; i++)
            if (string.IsNullOrEmpty(deviceName) ? devices[i].isFrontFacing == requestIsFrontFacing : devices[i].name == deviceName)
                chosen = i;
        if (chosen < 0 && devices.Length > 0) chosen = 0;
        if (chosen < 0)
        {
            Debug.LogError("[WebCamTextureHelper] no camera device");
            return;
        }

        m_IsFrontFacing = devices[chosen].isFrontFacing;
        m_Texture = new WebCamTexture(devices[chosen].name, requestWidth, requestHeight);
        m_Texture.Play();
        StartCoroutine(WaitForFirstFrame(m_Texture));
    }

    IEnumerator WaitForFirstFrame(WebCamTexture texture)
    {
        // A device needs at least a frame to start.
        do yield return null;
        while (!texture.didUpdateThisFrame);
        if (texture == m_Texture)
            onInitialized.Invoke();
    }

    public WebCamTexture GetWebCamTexture()
    {
        return m_Texture;
    }

    /// <summary>Stops the camera and drops its texture.</summary>
    public void Dispose()
    {
        StopAllCoroutines();
        if (m_Texture != null)
        {
            m_Texture.Stop();
            Destroy(m_Texture);
            m_Texture = null;
        }
    }
}

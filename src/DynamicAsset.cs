/*
 * Loads this object's picture at run time instead of keeping it in the scene. The url is a path
 * under Resources/Image, written with its file extension ("UNICORN/4/ice/1.png" loads
 * "Image/UNICORN/4/ice/1"). Setting url loads the sprite into the SpriteRenderer, or into the UI
 * Image when there is no renderer. With autoLoad, Start loads the url set in the scene. A url that
 * is empty or has no picture leaves the current sprite as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamicAsset : MonoBehaviour
{
    public bool autoLoad = true;

    [SerializeField]
    private string m_url = string.Empty;

    public string url
    {
        get { return m_url; }
        set
        {
            m_url = value;
            LoadSprite();
        }
    }

    void Start()
    {
        if (autoLoad)
        {
            LoadSprite();
        }
    }

    public void LoadSprite()
    {
        if (string.IsNullOrEmpty(m_url))
        {
            return;
        }
        Sprite sprite = SpriteLoader.LoadSprite(GetResourcePath(m_url));
        if (sprite == null)
        {
            Debug.Log("DynamicAsset: no sprite for " + m_url);
            return;
        }
        SpriteRenderer render = GetComponent<SpriteRenderer>();
        if (render != null)
        {
            render.sprite = sprite;
            return;
        }
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.sprite = sprite;
        }
    }

    /// <summary>
    /// "UNICORN/2/mix/lemon.png" gives "Image/UNICORN/2/mix/lemon".
    /// </summary>
    static string GetResourcePath(string pUrl)
    {
        int dot = pUrl.LastIndexOf('.');
        if (dot > pUrl.LastIndexOf('/'))
        {
            pUrl = pUrl.Substring(0, dot);
        }
        return "Image/" + pUrl;
    }
}

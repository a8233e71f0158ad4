/*
 * Loads textures from Resources or, through WWW, from a path under FileUtil.streamingAssetPath,
 * and wraps them in sprites with a centred pivot at 100 pixels per unit. LoadSprite runs
 * synchronously. The LoadTexture overloads are coroutines that deliver the result to a
 * SpriteRenderer, an Image or a callback. Deriving from UnityEngine.Object lets the Image overload
 * call DestroyImmediate without a class prefix.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class SpriteLoader : UnityEngine.Object
{
    /// <summary>
    /// Returns null when no texture exists at the Resources path.
    /// </summary>
    public static Sprite LoadSprite(string url)
    {
        Texture2D tex = Resources.Load<Texture2D>(url);
        if (tex)
        {
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
        }
        return null;
    }

    /// <summary>  
    /// 异步加载图片  
    /// </summary>  
    public static IEnumerator LoadTexture(ResourceType type, string url, GameObject gameObject, Action callBack = null)
    {
        // As an iterator, nothing here runs until the coroutine is started; the Resources branch
        // then finishes in its first step without yielding.
        var sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr == null)
        {
            yield break;
        }
        // The callback runs after the Resources load even when no texture was found.
        if (type == ResourceType.Resources)
        {
            Texture2D tex = Resources.Load<Texture2D>(url);
            if (tex)
            {
                sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            }
            if (callBack != null)
            {
                callBack();
            }
        }
        else if (type == ResourceType.StreamingAssets)
        {
            // Yielding the WWW waits for the download; textureNonReadable gives a texture whose
            // pixels cannot be read back on the CPU.
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;
            if (www.isDone)
            {
                Texture2D tex = www.textureNonReadable;
                sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            }
            if (callBack != null)
            {
                callBack();
            }
            // The WWW is disposed only after the callback has run.
            www.Dispose();
        }
    }

    /// <summary>
    /// Follows the SpriteRenderer overload, except that the StreamingAssets branch first destroys
    /// the Image's current sprite and its texture.
    /// </summary>
    public static IEnumerator LoadTexture(ResourceType type, string url, Image iamge, Action callBack = null)
    {
        if (type == ResourceType.Resources)
        {
            Texture2D tex = Resources.Load<Texture2D>(url);
            if (tex)
            {
                iamge.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            }
            if (callBack != null)
            {
                callBack();
            }
        }
        else if (type == ResourceType.StreamingAssets)
        {
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;
            if (www.isDone)
            {
                //try to fixed memory leak
                if (iamge.sprite && iamge.sprite.texture)
                {
                    DestroyImmediate(iamge.sprite.texture, false);
                    DestroyImmediate(iamge.sprite, false);
                }
                Texture2D tex = www.textureNonReadable;
                iamge.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            }
            if (callBack != null)
            {
                callBack();
            }
            www.Dispose();
        }
    }

    /// <summary>  
    /// 异步加载图片  
    /// </summary>  
    public static IEnumerator LoadTexture(ResourceType type, string url, Action<Sprite> callBack = null)
    {
        // The callback always runs and receives null when the Resources path holds no texture.
        if (type == ResourceType.Resources)
        {
            Texture2D tex = Resources.Load<Texture2D>(url);
            Sprite sprite = null;
            if (tex)
            {
                sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            }
            if (callBack != null)
            {
                callBack(sprite);
            }
        }
        else if (type == ResourceType.StreamingAssets)
        {
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;
            Sprite sprite = null;
            if (www.isDone)
            {
                Texture2D tex = www.textureNonReadable;
                sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            }
            if (callBack != null)
            {
                callBack(sprite);
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// Passes the raw texture without making a sprite; unlike the other overloads, the Resources
    /// branch calls back only when a texture was found, so a missing asset produces no callback.
    /// </summary>
    public static IEnumerator LoadTexture(ResourceType type, string url, Action<Texture2D> callBack = null)
    {
        if (type == ResourceType.Resources)
        {
            Texture2D tex = Resources.Load<Texture2D>(url);
            if (tex)
            {
                if (callBack != null)
                {
                    callBack(tex);
                }
            }
        }
        else if (type == ResourceType.StreamingAssets)
        {
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;
            if (www.isDone)
            {
                Texture2D tex = www.textureNonReadable;
                if (callBack != null)
                {
                    callBack(tex);
                }
            }
            www.Dispose();
        }
    }


    /// <summary>
    /// Chooses between the synchronous Resources load and the StreamingAssets download.
    /// </summary>
    public enum ResourceType
    {
        Resources,
        StreamingAssets
    }
}

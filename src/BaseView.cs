/*
 * Preloads a list of images, either from Resources or from files under the streaming assets path
 * via WWW, into two caches keyed by asset path. StartPreLoad starts one LoadAsset coroutine per
 * entry in preLoadTextures. Each coroutine increments a shared counter when it finishes, and the
 * one that brings the counter up to the total raises OnPreloaded. Subclasses read the caches once
 * isPreloaded is true, and OnDestroy destroys what the caches hold. Two helper coroutines load a
 * single streaming-assets image for a SpriteRenderer or for a callback, without using the caches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 页面基类
/// </summary>
public class BaseView : MonoBehaviour {
    /// <summary>
    /// Raised from PreLoadComplete, either after the last asset finishes or at once when there is
    /// nothing to preload.
    /// </summary>
    public event Action OnPreloaded;
    [Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;
    /// <summary>
    /// Keyed by asset path. For Sprites-type entries the key is path + "/" + sprite name, so sprite
    /// "star" in sheet "UI/icons" is stored as "UI/icons/star".
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    /// <summary>
    /// Keyed by asset path. A Sprite loaded from streaming assets also leaves its source texture
    /// here, under the same key as the sprite.
    /// </summary>
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    public bool isPreloaded{
        get{
            return m_IsPreLoaded;
        }
    }
    /// <summary>
    /// Number of LoadAsset coroutines that have finished, in whatever order they end. It is
    /// compared with m_loadTotal to find the last one.
    /// </summary>
    private int m_loadIndex;
    private int m_loadTotal;
    private bool m_IsPreLoaded = false;
    /// <summary>
    /// All loads start in the same frame and may finish in any order, so completion is found by
    /// counting finished loads rather than by their order.
    /// </summary>
    public virtual void StartPreLoad(){
        if (preLoadTextures != null && preLoadTextures.Length > 0) {
            m_loadTotal = preLoadTextures.Length;
            foreach (var asset in preLoadTextures) {
                this.StartCoroutine(LoadAsset(asset));
            }
        } else {
            // With nothing to load, OnPreloaded fires inside this call, so a listener has to
            // subscribe before calling.
            PreLoadComplete();
        }
    }
    private IEnumerator LoadAsset(BasePageManager.Asset asset){
        if(asset.folder == BasePageManager.AssetPath.Resources){
            switch (asset.type) {
                case BasePageManager.AssetType.Sprite:{
                    // A path that is already cached is not loaded again, but it still counts
                    // toward completion below.
                    if (!loadedSprite.ContainsKey(asset.path)) {
                        var rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone) {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                        }
                    }
                    break;
                }
                case BasePageManager.AssetType.Texture2D:{
                    if (!loadedTexture2D.ContainsKey(asset.path)) {
                        var rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone) {
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                        }
                    }
                    break;
                }
                // The cache check uses loadedTexture2D because this case stores the sheet's
                // texture under the bare path, while the sprites are stored under path/name keys.
                case BasePageManager.AssetType.Sprites:{
                    if (!loadedTexture2D.ContainsKey(asset.path)) {
                        var rrs = Resources.LoadAll<Sprite>(asset.path);
                        for (int i = 0; i < rrs.Length; ++i) {
                            loadedSprite[asset.path + "/" + rrs[i].name] = rrs[i];
                        }
                        loadedTexture2D[asset.path] = rrs[0].texture;
                    }
                    break;  
                }
            }
    
            // Counted once for every Resources entry, whichever case ran and even when it was
            // already cached.
            m_loadIndex++;
        }
        else{
            // When check is true the file must be fetched. Only the Texture2D and Sprite types are
            // looked up in the caches first.
            var check = true;
            if (asset.type == BasePageManager.AssetType.Texture2D) {
                if (loadedTexture2D.ContainsKey(asset.path)) {
                    check = false;
                }
            } else if (asset.type == BasePageManager.AssetType.Sprite) {
                if (loadedSprite.ContainsKey(asset.path)) {
                    check = false;
                }
            }
            if (check) {
                WWW www = new WWW(FileUtil.streamingAssetPath + asset.path);
                yield return www;
                // A null or empty error string means the request succeeded.
                if (www.error == null || www.error.Length == 0) {
                    switch (asset.type) {
                        case BasePageManager.AssetType.Texture2D:
                        case BasePageManager.AssetType.Sprite: {
                            Texture2D wwwTex2d = null;
                            if (asset.readable) {
                                wwwTex2d = www.texture;
                            } else {
                                wwwTex2d = www.textureNonReadable;
                            }
                            wwwTex2d.wrapMode = asset.warpMode == BasePageManager.AssetWarpMode.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                            wwwTex2d.filterMode = FilterMode.Bilinear;
                            loadedTexture2D[asset.path] = wwwTex2d;
                            if (asset.type == BasePageManager.AssetType.Sprite) {
                                // The whole texture becomes one sprite at 100 pixels per unit, so
                                // a 256x128 image gives a sprite 2.56 by 1.28 units. Pivot and
                                // mesh type come from the asset entry.
                                Sprite s = Sprite.Create(wwwTex2d, new Rect(0,0,wwwTex2d.width,wwwTex2d.height), asset.pivot, 100, 0, asset.meshType);
                                loadedSprite[asset.path] = s;
                            }
                            break;
                        }
                    }
                } else {
                    // A failed load is only printed. It still counts below, so completion still
                    // fires and the path is simply absent from the caches.
                    print(www.error);
                }
                www.Dispose();
            }
            m_loadIndex++;
        }
        // Only the coroutine that brings the counter up to the total finishes the preload. With 3
        // assets, whichever ends third sees 3 == 3, waits 0.1 s, then calls PreLoadComplete.
        if (m_loadIndex == m_loadTotal) {
            yield return new WaitForSeconds(0.1f);
            PreLoadComplete();
        } else {
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Override hook. Overrides should call base, because the isPreloaded flag and the event are
    /// set here.
    /// </summary>
    protected virtual void PreLoadComplete() {
        m_IsPreLoaded = true;
        if (OnPreloaded != null) {
            OnPreloaded();
        }
    }
    /// <summary>
    /// Destroys a sprite only when its rect covers its whole texture, such as the single-image
    /// sprites made by Sprite.Create. After that it destroys every cached texture.
    /// </summary>
    protected virtual void OnDestroy () {
        foreach(var each in loadedSprite.Values)
        {
            if(each != null)
            {
                float width = each.textureRect.width;
                float height = each.textureRect.height;
                int textWidth = each.texture.width;
                int textHeight = each.texture.height;
                // A 64x64 slice cut from a 512x512 sheet fails this test and is left alone.
                if(width == textWidth)
                {
                    if(height == textHeight)
                    {
                        DestroyImmediate(each,false);
                    }
                }
            }
        }
        foreach(var each in loadedTexture2D.Values)
        {
            if(each != null)
            {
                DestroyImmediate(each, false);
            }
        }
        // Cleared so the caches hold no references to destroyed objects.
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }
    /// <summary>
    /// Fetches an image from the streaming assets path and replaces sr's sprite with a centred,
    /// full-rect sprite of it. The callback receives the texture, named after url, or null if the
    /// request failed.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null){
        var www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if(www.isDone){
            if(sr){
            // A packed sprite shares its atlas texture with other sprites, so it is only
            // unassigned. An unpacked sprite is destroyed together with its texture.
            if(sr.sprite && !sr.sprite.packed && sr.sprite.texture)
            {
                DestroyImmediate(sr.sprite.texture, false);
                DestroyImmediate(sr.sprite, false);
            }
                else
                {
                    sr.sprite = null;
                }
            }
            if (www.error == null || www.error.Length == 0) {
                var wwwTex2d = www.textureNonReadable;
                wwwTex2d.wrapMode = TextureWrapMode.Clamp;
                if(sr){
                    sr.sprite = Sprite.Create(wwwTex2d, new Rect(0,0,wwwTex2d.width,wwwTex2d.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                }
                wwwTex2d.name = url;
                if (callBack != null) {
                    callBack(wwwTex2d);
                }
            } else if (callBack != null) {
                callBack(null);
            }
        }
        www.Dispose();
    }
    /// <summary>
    /// Same fetch without a SpriteRenderer. The texture is not stored in either cache, so
    /// destroying it falls to whoever receives it.
    /// </summary>
    protected IEnumerator LoadTexture(string url, System.Action<Texture2D> callBack = null){
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if(www.isDone){
            if (www.error == null || www.error.Length == 0) {
                var wwwTex2d = www.textureNonReadable;
                wwwTex2d.wrapMode = TextureWrapMode.Clamp;
                wwwTex2d.name = url;
                if (callBack != null) {
                    callBack(wwwTex2d);
                }
            } else if (callBack != null) {
                callBack(null);
            }
        }
        www.Dispose();
    }
}

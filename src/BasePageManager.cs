/*
 * Holds the description of an asset a page loads before it shows (BaseView.preLoadTextures): where
 * it lives, what it is loaded as, and how a texture from a file is set up.
 */
using System;
using UnityEngine;

public class BasePageManager : MonoBehaviour
{
    public enum AssetPath
    {
        Resources,
        StreamingAssets
    }

    public enum AssetType
    {
        Sprite,
        Texture2D,
        Sprites
    }

    public enum AssetWarpMode
    {
        Clamp,
        Repeat
    }

    [Serializable]
    public class Asset
    {
        public AssetPath folder = AssetPath.Resources;
        public AssetType type = AssetType.Sprite;
        public string path;
        /// <summary>
        /// A file texture keeps its pixels readable on the CPU.
        /// </summary>
        public bool readable;
        public AssetWarpMode warpMode = AssetWarpMode.Clamp;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public SpriteMeshType meshType = SpriteMeshType.FullRect;
    }
}

/*
 * How the custom head sits in a surprise effect: its position, scale and rotation, the picture of
 * the head, and the effect picture with and without the head. GameData keeps it in PlayerPrefs.
 */
using System;
using UnityEngine;

[Serializable]
public class SupriseEffectInfo
{
    public Vector3 pos;
    public Vector3 scale;
    public Vector3 rotate;
    public string customHeadPath;
    public string effectPath;
    public string oriEffectPath;
}

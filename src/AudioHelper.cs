/*
 * Returns a Resources audio clip's length in seconds, or 0 if missing, then unloads it.
 */
using UnityEngine;

public class AudioHelper
{
	public static float GetAudioTime(string path)
	{
		float time = 0f;
		AudioClip c = Resources.Load<AudioClip>(path);
		if (c != null)
		{
			time = c.length;
			Resources.UnloadAsset(c);
		}
		return time;
	}
}

/*
 * Builds resource paths by joining one of four folder prefixes to a file name, optionally dropping
 * its last extension. The array overloads first pick one name at random. One lazily created shared
 * instance serves all callers. The public prefix fields are read on every call, so changing one
 * changes later paths.
 */
using UnityEngine;

public class AudioPathManager {
	public static string VOICE_OVER_PATH = "Music/Vo/";
	public static string SOUND_PATH = "Music/Sounds/";
    public static string UI_SOUND_PATH = "Music/Sounds/UI/";
    public static string BG_MUSIC_PATH = "Music/Sounds/BG MUSIC/";

	private static AudioPathManager m_instance;
	public static AudioPathManager Instance {
		get {
			if (m_instance == null) {
				m_instance = new AudioPathManager();
			}

			return m_instance;
		}
	}

	/// <summary>
	/// Splits on '.' and rejoins every piece but the last: "a.b.mp3" gives "a.b", "name" stays
	/// "name", and ".mp3" gives an empty string.
	/// </summary>
	string CutoffFileExtention (string filename) {
		char[] delimi = {'.'};
		string[] ss = filename.Split(delimi);
		string filenameWithoutExtention = string.Empty;
		if (ss.Length >= 2) {
			for (int i = 0; i < ss.Length - 2; i ++) {
				filenameWithoutExtention += ss[i] + ".";
			}
			filenameWithoutExtention += ss[ss.Length - 2];
		} else {
			filenameWithoutExtention = filename;
		}

		return filenameWithoutExtention ;
	}

	private string GetRandomFileName (string[] filenames) {
		// The int overload excludes the upper bound, so index runs from 0 to Length - 1; an empty
		// array makes the lookup throw.
		int index = Random.Range(0, filenames.Length);
		return filenames[index];
	}

	/// <summary>
	/// With ignoreExtention false the name is appended unchanged, e.g. "Music/Vo/" + "hi.wav".
	/// </summary>
	private string GetMucisPath (string filename, string dir, bool ignoreExtention = true) {
		if (ignoreExtention) {
			return dir + CutoffFileExtention(filename);
		} else {
			return dir + filename;
		}
	}

	public string GetVoiceOverPath (string filename, bool ignoreExtention = true) {
		return GetMucisPath(filename, VOICE_OVER_PATH, ignoreExtention);
	}

	public string GetVoiceOverPath (string[] filenames, bool ignoreExtention = true) {
		return GetMucisPath(GetRandomFileName(filenames), VOICE_OVER_PATH, ignoreExtention);
	}


	public string GetSoundPath (string filename, bool ignoreExtention = true) {
		return GetMucisPath(filename, SOUND_PATH, ignoreExtention);
	}

    public string GetUISoundPath (string filename, bool ignoreExtention = true) {
        return GetMucisPath(filename, UI_SOUND_PATH, ignoreExtention);
    }

	public string GetSoundPath (string[] filenames, bool ignoreExtention = true) {
		return GetMucisPath(GetRandomFileName(filenames), SOUND_PATH, ignoreExtention);
	}


	public string GetBGMusicPath (string filename, bool ignoreExtention = true) {
		return GetMucisPath(filename, BG_MUSIC_PATH, ignoreExtention);
	}

	public string GetBGMusicPath (string[] filenames, bool ignoreExtention = true) {
		return GetMucisPath(GetRandomFileName(filenames), BG_MUSIC_PATH, ignoreExtention);
	}
}

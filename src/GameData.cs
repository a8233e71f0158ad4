/*
 * Holds app-wide state in one lazily created singleton and turns saved-item counters into file
 * paths. Photos and custom faces are written into fixed-size rings of numbered PNG slots. The last
 * used slot lives in PlayerPrefs, each path request advances it, and the list methods walk the
 * ring newest first and keep only files that exist. Surprise effects, unlock flags, the surprise
 * progress index and the flashlight mode are also kept in PlayerPrefs, under keys built from a
 * prefix plus an index. Video paths depend on generateVideoName having set the current name first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

public class GameData {
    /// <summary>
    /// Values are stored as ints under the same key that flashLightOpened reads, so eAuto (2) makes
    /// flashLightOpened report false while eOn (1) reports true.
    /// </summary>
    public enum FlashlightState
    {
        eOff=0,
        eOn=1,
        eAuto=2,
    };
    /// <summary>
    /// Backing field for the instance property; it is null until the first access.
    /// </summary>
    static GameData inst;


    public ItemType itemType;


    public static int supriseEditIndex = 0;

    public static byte[] shareImgBytes;

    public Texture2D capturedTexture;
    public bool isCapturedVideo;

    public int currentNewFaceFilterIndex = 0;
    public int currentSurpriseFaceIndex = 0;
    
    public string selectedCustomHeadPath;
    public Sprite selectedCustomHead;
    public bool recording = false;

    public float videoSeconds = 5.5f;

    public bool showingVideoAds = false;

    /// <summary>
    /// PlayerPrefs keys and file-name parts; a slot file name is prefix + slot number + extension,
    /// e.g. Photo3.png or NewEye0.png.
    /// </summary>
    static string kPhotoSavedIndexKey = "PhotoSavedIndexKey";
    static string kNewFaceSavedIndexKey = "NewFaceSavedIndexKey";
    static string kPhotoSaveNamePre = "Photo";
    static string kNewFaceSaveNamePre = "NewFace";
    static string kNewEyeSaveNamePre = "NewEye";
    static string kNewEarSaveNamePre = "NewEar";
    static string kNewNoseSaveNamePre = "NewNose";
    static string kNewFaceIconSaveNamePre = "NewFaceIcon";
    static string kSuprisePhotoSaveNamePre = "SuprisePhoto";
    static string kSupriseHeadSaveNamePre = "SupriseHead";
    static string kPhotoSaveNameExt = ".png";
    /// <summary>
    /// Ring sizes: photos use slots 0-9 and new faces use slots 0-4. A save past the last slot
    /// wraps to 0 and overwrites that file.
    /// </summary>
    static int kMaxPhoto = 10;
    static int kMaxNewFace = 5;


    public Vector2 designSize = new Vector2(768, 1136);
    /// <summary>
    /// Current video base name; it stays "tmp" until generateVideoName runs, so video paths asked
    /// for earlier use that name.
    /// </summary>
    private string videoName = "tmp";

    /// <summary>
    /// Surprise progress keys; maxSurpriseIndex caps the stored index and, once reached, marks all
    /// surprises as unlocked.
    /// </summary>
    string surpriseUnlockKey = "SurpriseUnlockKey";
    public int maxSurpriseIndex = 7;
    string surpriseIndexKey = "SurpriseIndexKey";

    public GameObject smallFood;

    /// <summary>
    /// Per-surprise keys, each suffixed with the surprise index (e.g. SupriseHeadPos2), so every
    /// surprise keeps its own transform and paths.
    /// </summary>
    static string supriseHeadPosKey = "SupriseHeadPos";
    static string supriseHeadScaleKey = "SupriseHeadScale";
    static string supriseHeadRotateKey = "SupriseHeadRotate";
    static string supriseHeadPathKey = "SupriseHeadPath";
    static string supriseEffectPathKey = "SupriseEffectPath";
    static string supriseOriEffectPathKey = "SupriseOriEffectPath";



    const string flashLightOpenedKey = "FlashLightOpendKey";

    /// <summary>
    /// Private, so the instance property is the only way to get an object.
    /// </summary>
    GameData() {
    }

    /// <summary>
    /// Creates the single GameData on first read and returns the same object afterwards.
    /// </summary>
    public static GameData instance {
        get {
            if(inst == null) {
                inst = new GameData();

            }
            return inst;
        }
    }

    /// <summary>
    /// Returns the last photo slot written, or -1 when nothing has been saved yet, which makes the
    /// next slot 0.
    /// </summary>
    int getPhotoSavedIndex() {
        int photoIndex = PlayerPrefs.GetInt(kPhotoSavedIndexKey, -1);

        Debug.Log("getPhotoSavedIndex.photoIndex: " + photoIndex);

        return photoIndex;
    }

    /// <summary>
    /// Same as getPhotoSavedIndex but for the new-face ring, with -1 meaning none saved.
    /// </summary>
    int getNewFaceSavedIndex() {
        int newFaceIndex = PlayerPrefs.GetInt(kNewFaceSavedIndexKey, -1);

        Debug.Log("getNewFaceSavedIndex.newFaceIndex: " + newFaceIndex);

        return newFaceIndex;
    }

    /// <summary>
    /// In the editor, Application.dataPath ends in the Assets folder, and dropping its last six
    /// characters puts files in the project folder. On devices, files go to persistentDataPath.
    /// Both branches end the result with a slash.
    /// </summary>
    public string getPhotoSaveDir() {
        string photoSaveDir = null;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
            photoSaveDir = Application.dataPath.Substring(0, Application.dataPath.Length - 6);
            photoSaveDir += "/";
        } else {
            photoSaveDir = Application.persistentDataPath + "/";
        }
        return photoSaveDir;
    }
    /// <summary>
    /// Same base as getPhotoSaveDir with a Video subfolder; this method does not create the folder.
    /// </summary>
    public string getVideoSaveDir() {
        string videoSaveDir = null;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
            videoSaveDir = Application.dataPath.Substring(0, Application.dataPath.Length - 6);
            videoSaveDir += "/Video/";
        } else {
            videoSaveDir = Application.persistentDataPath + "/Video/";
        }
        return videoSaveDir;
    }

    /// <summary>
    /// Same pattern as getVideoSaveDir, using a VideoDeco subfolder.
    /// </summary>
    public string getVideoDecorationSaveDir() {
        string videoDecorationSaveDir = null;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
            videoDecorationSaveDir = Application.dataPath.Substring(0, Application.dataPath.Length - 6);
            videoDecorationSaveDir += "/VideoDeco/";
        } else {
            videoDecorationSaveDir = Application.persistentDataPath + "/VideoDeco/";
        }
        return videoDecorationSaveDir;
    }

    /// <summary>
    /// Builds a name from the current local time in the current culture's format. Colons, slashes
    /// and spaces become underscores so the name works as a file name, e.g. 12:30:45 becomes
    /// 12_30_45. The result is also stored for getVideoName and the path getters.
    /// </summary>
    public string generateVideoName() {
        videoName = System.DateTime.Now.ToString();
        Debug.Log("videoName: " + videoName);
        videoName = videoName.Replace(":", "_");
        videoName = videoName.Replace("/", "_");
        videoName = videoName.Replace(" ", "_");
        Debug.Log("videoName2: " + videoName);

        return videoName;
    }

    public string getVideoName(){
        return videoName;
    }

    /// <summary>
    /// Gives the .avi path for the current name on every platform.
    /// </summary>
    public string getOriVideoSavePath() {
        return instance.getVideoSaveDir() + getVideoName() + ".avi";

    }

    /// <summary>
    /// Android and iOS get .mp4 and every other platform gets .avi, both built from the current
    /// video name.
    /// </summary>
    public string  getVideoSavePath() {
        string videoPath = string.Empty;
        if (
            Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer) {
            videoPath = instance.getVideoSaveDir() + getVideoName() + ".mp4";
        } else {
            videoPath = instance.getVideoSaveDir() + getVideoName() + ".avi";
        }
        return videoPath;
    }

    /// <summary>
    /// Advances the new-face ring and returns paths for the five images of the next slot. For
    /// example, stored index 4 gives (4 + 1) % 5 = 0, so NewFace0.png and its sibling files are
    /// reused. The filter index is saved under NewFace plus the slot number, which listAllNewFace
    /// reads back. The slot counter is saved before any image exists, so each call claims a slot
    /// even if nothing is written.
    /// </summary>
    public NewFacePath getNewFaceSavePath(int filterIndex) {
        int currentSavedIndex = getNewFaceSavedIndex();
        int nextSaveIndex = (currentSavedIndex + 1) % kMaxNewFace;
        string nextEarName = kNewEarSaveNamePre + nextSaveIndex + kPhotoSaveNameExt;
        string nextEyeName = kNewEyeSaveNamePre + nextSaveIndex + kPhotoSaveNameExt;
        string nextFaceName = kNewFaceSaveNamePre + nextSaveIndex + kPhotoSaveNameExt;
        string nextNoseName = kNewNoseSaveNamePre + nextSaveIndex + kPhotoSaveNameExt;
        string nextNewFaceIconName = kNewFaceIconSaveNamePre + nextSaveIndex + kPhotoSaveNameExt;

        NewFacePath newFacePath;
        newFacePath.ear = getPhotoSaveDir() + nextEarName;
        newFacePath.eye = getPhotoSaveDir() + nextEyeName;
        newFacePath.face = getPhotoSaveDir() + nextFaceName;
        newFacePath.nose = getPhotoSaveDir() + nextNoseName;
        newFacePath.faceIcon = getPhotoSaveDir() + nextNewFaceIconName;
        newFacePath.typeIndex = filterIndex;

        PlayerPrefs.SetInt(kNewFaceSaveNamePre + nextSaveIndex, filterIndex);

        Debug.Log("getNewFaceSavePath.newFacePath: " + newFacePath);

        PlayerPrefs.SetInt(kNewFaceSavedIndexKey, nextSaveIndex);

        return newFacePath;
    }

    /// <summary>
    /// Claims the next photo slot and returns its path. The counter is saved at once, so two calls
    /// skip a slot. Stored -1 gives Photo0.png, and stored 9 wraps back to Photo0.png.
    /// </summary>
    public string getPhotoSavePath() {
        int currentSavedIndex = getPhotoSavedIndex();
        int nextSaveIndex = (currentSavedIndex + 1) % kMaxPhoto;
        string photoName = kPhotoSaveNamePre + nextSaveIndex + kPhotoSaveNameExt;

        Debug.Log("getNextPhotoSaveName.photoName: " + photoName);
        PlayerPrefs.SetInt(kPhotoSavedIndexKey, nextSaveIndex);

        return getPhotoSaveDir() + photoName;
    }

    /// <summary>
    /// A fixed path that each share overwrites; it is outside the photo ring, so listAllPhoto never
    /// returns it.
    /// </summary>
    public string getPhotoSaveToSharePath() {

        return getPhotoSaveDir() + "toShare.png";
    }

    /// <summary>
    /// Surprise photos and heads use one file per surprise index with no wrapping, so saving again
    /// for an index overwrites its file.
    /// </summary>
    public string getSuprisePhotoSavePath(int supriseIndex) {
        string photoName = kSuprisePhotoSaveNamePre + supriseIndex + kPhotoSaveNameExt;

        Debug.Log("getSuprisePhotoSavePath.photoName: " + photoName);

        return getPhotoSaveDir() + photoName;
    }

    public string getSupriseHeadSavePath(int supriseIndex) {
        string photoName = kSupriseHeadSaveNamePre + supriseIndex + kPhotoSaveNameExt;

        Debug.Log("getSupriseHeadSavePath.photoName: " + photoName);

        return getPhotoSaveDir() + photoName;
    }

    /// <summary>
    /// Stores each field under its key plus index. The vectors are written as text and read back by
    /// Vector3FromString, so this format and that parser must stay in step.
    /// </summary>
    public void setSupriseEffectInfo(SupriseEffectInfo info, int index) {
        Debug.Log("setSupriseEffectInfo.pos: " + info.pos);
        PlayerPrefs.SetString(supriseHeadPosKey + index, info.pos.ToString("R"));
        PlayerPrefs.SetString(supriseHeadScaleKey + index, info.scale.ToString("R"));
        PlayerPrefs.SetString(supriseHeadRotateKey + index, info.rotate.ToString("R"));
        PlayerPrefs.SetString(supriseHeadPathKey + index, info.customHeadPath);
        PlayerPrefs.SetString(supriseEffectPathKey + index, info.effectPath);
        PlayerPrefs.SetString(supriseOriEffectPathKey + index, info.oriEffectPath);

        Debug.Log("setSupriseEffectInfo.customHeadPath: " + info.customHeadPath);

    }

    /// <summary>
    /// Parses text like (1.5, -2, 0) by removing parentheses and spaces and splitting on commas,
    /// reading numbers with the invariant culture. Empty text gives the zero vector; fewer than
    /// three parts or a bad number throws.
    /// </summary>
    Vector3 Vector3FromString(string vector3string) {
        Debug.Log("Vector3FromString.vector3string: " + vector3string);

        if(vector3string.Length <= 0) {
            return new Vector3(0, 0, 0);
        }
        vector3string = vector3string.Replace("(", string.Empty);
        vector3string = vector3string.Replace(")", string.Empty);
        vector3string = vector3string.Replace(" ", string.Empty);

        char[] sperater = { ',' };
        string[] xyz = vector3string.Split(sperater);
        float x = float.Parse(xyz[0], System.Globalization.CultureInfo.InvariantCulture);
        float y = float.Parse(xyz[1], System.Globalization.CultureInfo.InvariantCulture);
        float z = float.Parse(xyz[2], System.Globalization.CultureInfo.InvariantCulture);
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Reads back what setSupriseEffectInfo stored. For an index that was never saved, the strings
    /// come back empty, so the vectors are zero and the paths empty.
    /// </summary>
    public SupriseEffectInfo getSupriseEffectInfo(int index) {
        SupriseEffectInfo supriseEffectInfo = new SupriseEffectInfo();

        supriseEffectInfo.pos = Vector3FromString(PlayerPrefs.GetString(supriseHeadPosKey + index));
        Debug.Log("getSupriseEffectInfo.pos: " + supriseEffectInfo.pos);

        supriseEffectInfo.scale = Vector3FromString(PlayerPrefs.GetString(supriseHeadScaleKey + index));
        supriseEffectInfo.rotate = Vector3FromString(PlayerPrefs.GetString(supriseHeadRotateKey + index));
        supriseEffectInfo.customHeadPath = PlayerPrefs.GetString(supriseHeadPathKey + index);
        supriseEffectInfo.effectPath = PlayerPrefs.GetString(supriseEffectPathKey + index);
        supriseEffectInfo.oriEffectPath = PlayerPrefs.GetString(supriseOriEffectPathKey + index);

        Debug.Log("getSupriseEffectInfo.customHeadPath: " + supriseEffectInfo.customHeadPath);

        return supriseEffectInfo;
    }

    /// <summary>
    /// Missing keys read as 0, so a surprise counts as unlocked only after unlockSuprise has stored
    /// 1.
    /// </summary>
    public bool isSupriseUnlocked(int index) {
        int intIsUnlock = PlayerPrefs.GetInt(surpriseUnlockKey + index);
        if (intIsUnlock == 1) {
            return true;
        }
        return false;
    }

    public void unlockSuprise(int index) {
        PlayerPrefs.SetInt(surpriseUnlockKey + index, 1);
    }


    public int getSurpriseIndex() {
        return PlayerPrefs.GetInt(surpriseIndexKey, 0);
    }

    /// <summary>
    /// Clamps only from above: values over maxSurpriseIndex are stored as maxSurpriseIndex, and
    /// negative values are stored as given.
    /// </summary>
    public void setSurpriseIndex(int index) {
        if(index > maxSurpriseIndex) {
            index = maxSurpriseIndex;
        }

        PlayerPrefs.SetInt(surpriseIndexKey, index);
    }

    /// <summary>
    /// True once the stored index reaches maxSurpriseIndex.
    /// </summary>
    public bool unlockedAllSurprise() {
        return getSurpriseIndex() >= maxSurpriseIndex;
    }

    /// <summary>
    /// Lists existing photos newest first by walking back from the last slot written, then from the
    /// top slot down to the slot after it. For example, last slot 3 checks 3, 2, 1, 0, 9, 8, 7, 6,
    /// 5, 4. With -1 the first loop is skipped and the second checks 9 down to 0. Slots whose files
    /// don't exist are left out.
    /// </summary>
    public List<string> listAllPhoto() {
        List<string> result = new List<string>();

        int currentSavedIndex = getPhotoSavedIndex();

        for (int i = currentSavedIndex; i >= 0; i--) {
            string saveImagePath = getPhotoSaveDir() + kPhotoSaveNamePre + i + kPhotoSaveNameExt;
            if (File.Exists(saveImagePath)) {
                result.Add(saveImagePath);
            }

        }

        for (int i = kMaxPhoto - 1; i > currentSavedIndex; i--) {
            string saveImagePath = getPhotoSaveDir() + kPhotoSaveNamePre + i + kPhotoSaveNameExt;
            if (File.Exists(saveImagePath)) {
                result.Add(saveImagePath);
            }
        }

        return result;
    }
    

    /// <summary>
    /// Same newest-first walk over the five new-face slots, returning the paths and the stored
    /// filter index for each slot. A slot is kept when its icon file exists in the first loop and
    /// when its face file exists in the second.
    /// </summary>
    public List<NewFacePath> listAllNewFace() {
        List<NewFacePath> result = new List<NewFacePath>();

        int currentSavedIndex = getNewFaceSavedIndex();

        for (int i = currentSavedIndex; i >= 0; i--) {

            string nextNewFaceIconName = kNewFaceIconSaveNamePre + i + kPhotoSaveNameExt;
            string nextEarName = kNewEarSaveNamePre + i + kPhotoSaveNameExt;
            string nextEyeName = kNewEyeSaveNamePre + i + kPhotoSaveNameExt;
            string nextFaceName = kNewFaceSaveNamePre + i + kPhotoSaveNameExt;
            string nextNoseName = kNewNoseSaveNamePre + i + kPhotoSaveNameExt;
            NewFacePath newFacePath;
            newFacePath.faceIcon = getPhotoSaveDir() + nextNewFaceIconName;
            newFacePath.ear = getPhotoSaveDir() + nextEarName;
            newFacePath.eye = getPhotoSaveDir() + nextEyeName;
            newFacePath.face = getPhotoSaveDir() + nextFaceName;
            newFacePath.nose = getPhotoSaveDir() + nextNoseName;
            newFacePath.typeIndex = PlayerPrefs.GetInt(kNewFaceSaveNamePre + i);
            if (File.Exists(newFacePath.faceIcon)) {
                result.Add(newFacePath);
            }
        }

        for (int i = kMaxNewFace - 1; i > currentSavedIndex; i--) {
            string nextNewFaceIconName = kNewFaceIconSaveNamePre + i + kPhotoSaveNameExt;
            string nextEarName = kNewEarSaveNamePre + i + kPhotoSaveNameExt;
            string nextEyeName = kNewEyeSaveNamePre + i + kPhotoSaveNameExt;
            string nextFaceName = kNewFaceSaveNamePre + i + kPhotoSaveNameExt;
            string nextNoseName = kNewNoseSaveNamePre + i + kPhotoSaveNameExt;
            NewFacePath newFacePath;
            newFacePath.faceIcon = getPhotoSaveDir() + nextNewFaceIconName;
            newFacePath.ear = getPhotoSaveDir() + nextEarName;
            newFacePath.eye = getPhotoSaveDir() + nextEyeName;
            newFacePath.face = getPhotoSaveDir() + nextFaceName;
            newFacePath.nose = getPhotoSaveDir() + nextNoseName;
            newFacePath.typeIndex = PlayerPrefs.GetInt(kNewFaceSaveNamePre + i);

            if (File.Exists(newFacePath.face)) {
                result.Add(newFacePath);
            }
        }

        return result;
    }

    /// <summary>
    /// True only when the shared flashlight key holds 1, so eAuto reads as false.
    /// </summary>
    public bool flashLightOpened() {
        
        return 1 == PlayerPrefs.GetInt(GameData.flashLightOpenedKey);
    }

    public void setFlashLightOpened(bool opened) {
        if(opened) {
            PlayerPrefs.SetInt(GameData.flashLightOpenedKey, 1);

        } else {
            PlayerPrefs.SetInt(GameData.flashLightOpenedKey, 0);

        }
    }


    /// <summary>
    /// A missing key reads as eOff.
    /// </summary>
    public FlashlightState getFlashLightState() {
        return (FlashlightState)PlayerPrefs.GetInt(GameData.flashLightOpenedKey,(int)FlashlightState.eOff);
    }

    public  void setFlashLightState(FlashlightState state) 
    {
        PlayerPrefs.SetInt(GameData.flashLightOpenedKey, (int)state);
    }
    /// <summary>
    /// Returns a URL-style base for reading StreamingAssets in the editor, on iOS and on Android;
    /// any other platform gets string.Empty.
    /// </summary>
    public string StreamingAssetsPath() {
        string path = string.Empty;
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor) {
            path = "file:///" + Application.dataPath + "/StreamingAssets";
            
                 
        }else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            path = "file:///" + Application.dataPath + "/Raw";

        } else if (Application.platform == RuntimePlatform.Android) {
            path = "jar:file://" + Application.dataPath + "!/assets";
        }

        return path;
    }



}

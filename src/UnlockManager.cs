using UnityEngine;

/// <summary>
/// The store's product ids and what has been bought, kept in PlayerPrefs.
/// </summary>
public class UnlockManager
{
    // Google Play ids; ConstDefine also holds the *_AM ids of the other store.
    public const string full_version = ConstDefine.IAPID_ALL_GP;
    public const string all_content = ConstDefine.IAPID_ITEMS_GP;
    public const string all_level = ConstDefine.IAPID_FOODS_GP;
    public const string no_ads = ConstDefine.IAPID_NO_ADS_GP;

    const string UNLOCK_FULL_VERSION_KEY = "UnlockFullVersion";
    const string UNLOCK_ALL_CONTENT_KEY = "UnlockAllContent";
    const string UNLOCK_ALL_LEVEL_KEY = "UnlockAllLevel";
    const string RATEUSED_KEY = "Rateused";
    const string LV_COMPLETE_COUNT_KEY = "LvCompleteCount";

    static UnlockManager inst;

    UnlockManager()
    {
    }

    public static UnlockManager instance
    {
        get
        {
            if (inst == null)
            {
                inst = new UnlockManager();
            }
            return inst;
        }
    }

    public bool GetUnlockFullVersion()
    {
        return PlayerPrefs.GetInt(UNLOCK_FULL_VERSION_KEY, 0) == 1;
    }

    public void SaveUnlockFullVersion()
    {
        Save(UNLOCK_FULL_VERSION_KEY, 1);
    }

    public bool GetUnlockAllContent()
    {
        return PlayerPrefs.GetInt(UNLOCK_ALL_CONTENT_KEY, 0) == 1;
    }

    public void SaveUnlockAllContent()
    {
        Save(UNLOCK_ALL_CONTENT_KEY, 1);
    }

    public bool GetUnlockAllLevel()
    {
        return PlayerPrefs.GetInt(UNLOCK_ALL_LEVEL_KEY, 0) == 1;
    }

    public void SaveUnlockAllLevel()
    {
        Save(UNLOCK_ALL_LEVEL_KEY, 1);
    }

    /// <summary>
    /// Remembers that the player went to rate the game.
    /// </summary>
    public void SaveRateused()
    {
        Save(RATEUSED_KEY, 1);
    }

    /// <summary>
    /// Starts counting completed levels again (the player declined to rate for now).
    /// </summary>
    public void ResetLvCompleteCount()
    {
        Save(LV_COMPLETE_COUNT_KEY, 0);
    }

    void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}

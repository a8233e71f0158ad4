using System;
using UnityEngine;

/// <summary>
/// Who owns which item, and the purchases. An item is owned when it is free (the first two of
/// each type, and a handle without item: ClickHandle's unset index -100), when its right was set
/// (by a reward video or a purchase), when the full version was bought, or when the bundle of its
/// type was bought: Food types come with all_level, Deco types with all_content; the booths
/// (eShop) only with the full version. Purchases and restores of the game's products are saved
/// through UnlockManager, and onPurchaseItemsSuccess tells the locked items on screen.
/// </summary>
public class IapManager : MonoBehaviour
{
    private const int FREE_ITEM_COUNT = 2;
    private const int NO_ITEM_INDEX = -100;

    private static readonly ItemType[] foodTypes =
    {
        ItemType.eIcecreamFoodColor,
        ItemType.eIcecreamFoodMixMachine,
        ItemType.eIcecreamFoodMixMachine2,
        ItemType.eIcecreamFoodSprinkles,
        ItemType.eMacaronFoodColor,
        ItemType.eMacaronFoodIcecream,
        ItemType.eMacaronFoodMixMachine,
        ItemType.eRoseFoodIcecream,
        ItemType.eUnicornFoodDrink,
        ItemType.eUnicornFoodMachine,
    };

    private static readonly ItemType[] decoTypes =
    {
        ItemType.eIcecreamDecoIcing,
        ItemType.eIcecreamDecoSyrup,
        ItemType.eIcecreamDecoSprinkles,
        ItemType.eIcecreamDecoFruit,
        ItemType.eIcecreamDecoCandy,
        ItemType.eIcecreamDecoCoating,
        ItemType.eMacaronDecoSyrup,
        ItemType.eMacaronDecoSprinkles,
        ItemType.eMacaronDecoBox,
        ItemType.eUnicornDecoCup,
        ItemType.eUnicornDecoMold,
        ItemType.eUnicornDecoSprinkles,
        ItemType.eUnicornDecoFruit,
        ItemType.eUnicornDecoCandy,
    };

    private static IapManager m_instance;

    /// <summary>
    /// Raised after a purchase or restore that unlocked items.
    /// </summary>
    public Action onPurchaseItemsSuccess;

    public static IapManager instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("IapManager");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<IapManager>();
            }
            return m_instance;
        }
    }

    private void Awake()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
    }

    private void OnDestroy()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreSuccessEvent -= OnRestoreSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
    }

    public bool CheckRights(ItemType type, int itemIdx)
    {
        if (itemIdx == NO_ITEM_INDEX || (itemIdx >= 0 && itemIdx < FREE_ITEM_COUNT))
        {
            return true;
        }

        if (UnlockManager.instance.GetUnlockFullVersion())
        {
            return true;
        }
        if (IsFood(type) && UnlockManager.instance.GetUnlockAllLevel())
        {
            return true;
        }
        if (IsDeco(type) && UnlockManager.instance.GetUnlockAllContent())
        {
            return true;
        }

        return PlayerPrefs.GetInt(GetRightsKey(type, itemIdx), 0) == 1;
    }

    public void SetRights(ItemType type, int itemIdx, LockType lockType)
    {
        Debug.Log("SetRights: " + type + " " + itemIdx + " " + lockType);
        PlayerPrefs.SetInt(GetRightsKey(type, itemIdx), 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True when the ads are removed: no_ads or the full version was bought.
    /// </summary>
    public bool CheckADRights()
    {
        return UnlockManager.instance.GetUnlockFullVersion() || PluginManager.Instance.IsAdRemovedByIAP;
    }

    public void BuyAll()
    {
        Purchase(UnlockManager.full_version);
    }

    public void BuyFoods()
    {
        Purchase(UnlockManager.all_level);
    }

    public void BuyItems()
    {
        Purchase(UnlockManager.all_content);
    }

    public void BuyADs()
    {
        Purchase(UnlockManager.no_ads);
    }

    public void Restore()
    {
        if (PluginManager.netAvailable)
        {
            PluginManager.Instance.iapPlugin.RestoreAllPurchases();
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
        }
    }

    private void Purchase(string iapId)
    {
        if (PluginManager.netAvailable)
        {
            PluginManager.Instance.iapPlugin.PurchaseById(iapId, SkuType.INAPP);
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
        }
    }

    private void OnPurchaseSuccess(string iapId)
    {
        if (Unlock(iapId))
        {
            PurchaseItemsSuccess();
        }
    }

    private void OnRestoreSuccess(string iapId)
    {
        if (Unlock(iapId))
        {
            PurchaseItemsSuccess();
        }
    }

    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        if (iapIds == null)
        {
            return;
        }

        bool unlocked = false;
        for (int i = 0; i < iapIds.Length; i++)
        {
            if (Unlock(iapIds[i]))
            {
                unlocked = true;
            }
        }
        if (unlocked)
        {
            PurchaseItemsSuccess();
        }
    }

    /// <summary>
    /// Saves what the product gives; true when it unlocks items (no_ads only removes the ads).
    /// </summary>
    private bool Unlock(string iapId)
    {
        if (iapId == UnlockManager.full_version)
        {
            UnlockManager.instance.SaveUnlockFullVersion();
            PluginManager.Instance.IsAdRemovedByIAP = true;
            return true;
        }
        if (iapId == UnlockManager.all_level)
        {
            UnlockManager.instance.SaveUnlockAllLevel();
            return true;
        }
        if (iapId == UnlockManager.all_content)
        {
            UnlockManager.instance.SaveUnlockAllContent();
            return true;
        }
        if (iapId == UnlockManager.no_ads)
        {
            PluginManager.Instance.IsAdRemovedByIAP = true;
        }
        return false;
    }

    private void PurchaseItemsSuccess()
    {
        if (onPurchaseItemsSuccess != null)
        {
            onPurchaseItemsSuccess();
        }
    }

    private static bool IsFood(ItemType type)
    {
        return Array.IndexOf(foodTypes, type) >= 0;
    }

    private static bool IsDeco(ItemType type)
    {
        return Array.IndexOf(decoTypes, type) >= 0;
    }

    private static string GetRightsKey(ItemType type, int itemIdx)
    {
        return "Rights_" + type + "_" + itemIdx;
    }
}

// Stand-in for the ad, billing and native SDK (PluginManager and its plugins), not the real SDK.
// Nothing is ever paid and no ad is ever shown: a purchase answers start, failed, end; a restore finds
// nothing; no reward ad is ready. Ad, alert, rate and permission requests are written with Debug.Log
// and kept as read-only state. A test that needs a purchase or a reward invokes the delegate itself.
using System;
using UnityEngine;

public enum ADType { Banner_Bottom }

public enum AdType { REWARDED }

public enum SkuType { INAPP }

public class PluginManager
{
    static PluginManager instance;

    /// <summary>The SDK's single instance; a world reset starts a new one.</summary>
    public static PluginManager Instance => instance ??= new PluginManager();

    /// <summary>Whether the network is reachable: the stand-in's device is online.</summary>
    public static bool netAvailable = true;

    static PluginManager()
    {
        EngineHost.OnWorldReset += () => { instance = null; netAvailable = true; };
    }

    public readonly AdsPlugin adsPlugin;
    public readonly IapPlugin iapPlugin;
    public readonly InternalSDK internalSDk;
    public readonly PermissionPlugin permissiom;

    // The SDK keeps what it was told was bought across launches.
    public bool IsAdRemovedByIAP
    {
        get => PlayerPrefs.GetInt("PluginManager.IsAdRemovedByIAP", 0) == 1;
        set => PlayerPrefs.SetInt("PluginManager.IsAdRemovedByIAP", value ? 1 : 0);
    }

    // Plain delegate fields (not events), so that a test can raise them.
    public Action<string, int, bool> OnAdsRewardHandler;
    public Action<AdType> OnAdsRemoveHandler;
    public Action<string> OnPurchaseSuccessEvent;
    public Action<string> OnPurchaseFailedEvent;
    public Action<string> OnPurchaseCancelledEvent;
    public Action<string> OnRestoreFailedEvent;
    public Action<string> OnRestoreSuccessEvent;
    public Action<string[]> OnRestoreQuerySuccessEvent;
    public Action OnStartIapEvent;
    public Action OnEndIapEvent;
    public Action OnProductsNotReadyEvent;

    /// <summary>Called with the answer of a runtime permission request.</summary>
    public Action<bool> OnPermissionAction;

    /// <summary>How many reward ads were asked for (none is ever ready).</summary>
    public int RewardAdRequests { get; private set; }

    PluginManager()
    {
        adsPlugin = new AdsPlugin();
        iapPlugin = new IapPlugin(this);
        internalSDk = new InternalSDK();
        permissiom = new PermissionPlugin(this);
    }

    /// <summary>No reward ad is ever ready: the cross promotion is "shown" instead and false is returned.</summary>
    public bool ShowRewardAdOrShowCrossIfRewardNotReady()
    {
        RewardAdRequests++;
        Debug.Log("[PluginManager] reward ad not ready, cross promotion shown");
        return false;
    }

    public class AdsPlugin
    {
        /// <summary>The last ad asked for, null before any.</summary>
        public ADType? LastShownAd { get; private set; }

        public void ShowAd(ADType type)
        {
            LastShownAd = type;
            Debug.Log("[PluginManager] ShowAd " + type);
        }
    }

    public class IapPlugin
    {
        readonly PluginManager owner;

        internal IapPlugin(PluginManager owner) { this.owner = owner; }

        /// <summary>The product id of the last purchase asked for, null before any.</summary>
        public string LastPurchaseId { get; private set; }

        /// <summary>How many restores were asked for.</summary>
        public int RestoreRequests { get; private set; }

        /// <summary>The purchase is not paid: start, failed(id), end.</summary>
        public void PurchaseById(string id, SkuType skuType)
        {
            LastPurchaseId = id;
            Debug.Log("[PluginManager] PurchaseById " + id + " " + skuType + ": not paid");
            owner.OnStartIapEvent?.Invoke();
            owner.OnPurchaseFailedEvent?.Invoke(id);
            owner.OnEndIapEvent?.Invoke();
        }

        /// <summary>The restore query succeeds and finds nothing: start, query success with no ids, end.</summary>
        public void RestoreAllPurchases()
        {
            RestoreRequests++;
            Debug.Log("[PluginManager] RestoreAllPurchases: nothing to restore");
            owner.OnStartIapEvent?.Invoke();
            owner.OnRestoreQuerySuccessEvent?.Invoke(new string[0]);
            owner.OnEndIapEvent?.Invoke();
        }
    }

    public class InternalSDK
    {
        /// <summary>The text of the last alert dialog, null before any.</summary>
        public string LastAlert { get; private set; }

        /// <summary>How many times the store's rating page was asked for.</summary>
        public int RateUsRequests { get; private set; }

        public void popAlertDialog(string message)
        {
            LastAlert = message;
            Debug.Log("[PluginManager] alert: " + message);
        }

        public void rateUs()
        {
            RateUsRequests++;
            Debug.Log("[PluginManager] rateUs");
        }
    }

    public class PermissionPlugin
    {
        readonly PluginManager owner;

        internal PermissionPlugin(PluginManager owner) { this.owner = owner; }

        /// <summary>The request code of the last permission request, 0 before any.</summary>
        public int LastRequestCode { get; private set; }

        /// <summary>The permission flags of the last permission request.</summary>
        public long LastPermissions { get; private set; }

        /// <summary>The device's permission dialog is answered yes: OnPermissionAction gets true.</summary>
        public void requestRuntimePermissions(int requestCode, long permissions)
        {
            LastRequestCode = requestCode;
            LastPermissions = permissions;
            Debug.Log("[PluginManager] requestRuntimePermissions " + requestCode + " " + permissions + ": granted");
            owner.OnPermissionAction?.Invoke(true);
        }
    }
}

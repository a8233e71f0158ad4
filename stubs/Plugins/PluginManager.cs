// Stand-in for the ad, billing and native SDK (PluginManager and its plugins), not the real SDK.
// Nothing is ever paid and no ad is ever shown: a purchase answers start, failed, end; a restore finds
// nothing; no reward ad is ready. Ad, alert, rate and permission requests are written with Debug.Log.
// A test that needs a purchase or a reward invokes the delegate itself.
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
        Debug.Log("[PluginManager] reward ad not ready, cross promotion shown");
        return false;
    }

    public class AdsPlugin
    {
        public void ShowAd(ADType type)
        {
            Debug.Log("[PluginManager] ShowAd " + type);
        }
    }

    public class IapPlugin
    {
        readonly PluginManager owner;

        internal IapPlugin(PluginManager owner) { this.owner = owner; }

        /// <summary>The purchase is not paid: start, failed(id), end.</summary>
        public void PurchaseById(string id, SkuType skuType)
        {
            Debug.Log("[PluginManager] PurchaseById " + id + " " + skuType + ": not paid");
            owner.OnStartIapEvent?.Invoke();
            owner.OnPurchaseFailedEvent?.Invoke(id);
            owner.OnEndIapEvent?.Invoke();
        }

        /// <summary>The restore query succeeds and finds nothing: start, query success with no ids, end.</summary>
        public void RestoreAllPurchases()
        {
            Debug.Log("[PluginManager] RestoreAllPurchases: nothing to restore");
            owner.OnStartIapEvent?.Invoke();
            owner.OnRestoreQuerySuccessEvent?.Invoke(new string[0]);
            owner.OnEndIapEvent?.Invoke();
        }
    }

    public class InternalSDK
    {
        public void popAlertDialog(string message)
        {
            Debug.Log("[PluginManager] alert: " + message);
        }

        public void rateUs()
        {
            Debug.Log("[PluginManager] rateUs");
        }
    }

    public class PermissionPlugin
    {
        readonly PluginManager owner;

        internal PermissionPlugin(PluginManager owner) { this.owner = owner; }

        /// <summary>The device's permission dialog is answered yes: OnPermissionAction gets true.</summary>
        public void requestRuntimePermissions(int requestCode, long permissions)
        {
            Debug.Log("[PluginManager] requestRuntimePermissions " + requestCode + " " + permissions + ": granted");
            owner.OnPermissionAction?.Invoke(true);
        }
    }
}

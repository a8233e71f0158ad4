/*
 * A shop popup for buying the full version, all levels, all content or no ads, restoring
 * purchases, or watching a rewarded video to unlock one item. Each buy handler unlocks at once in
 * the editor, alerts if the item is already owned, and otherwise asks the IAP plugin when the
 * network is up. Results come back through PluginManager events that are attached in OnStart and
 * detached in OnDestroy. Each unlock saves through UnlockManager, broadcasts Messenger events and
 * greys buttons through InitBtns. shopType decides which buttons show and whether an unlock closes
 * the popup, and audio is muted while a reward ad plays.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IapPopUp : BasePopUp
{
    public enum IapShopType
    {
        All,
        Full_Level,
        Full_Decora
    }

    /// <summary>
    /// Set in Awake, so the latest popup replaces any earlier one here.
    /// </summary>
    public static IapPopUp Instance;

    /// <summary>
    /// All shows every item; Full_Decora hides the all-level button and Full_Level hides the
    /// all-content button, and in both an unlock closes the popup.
    /// </summary>
    public IapShopType shopType = IapShopType.All;

    public Button btnFullVersion;
    public Button btnAllLevel;
    public Button btnAllContent;
    public Button btnNoAds;
    public Button btnRestore;
    public Button btnVideo;

    public Image bg;

    public Image bottomImg;
    public Image centerImg;
    public Image topImg;

    public Image miniMainShop;
    public Image miniLvAndDecoa;
    public Image miniPartTitle;
    private string m_videoId;
    /// <summary>
    /// Runs once after a video unlock and is then cleared; set through SetVideoUnlockCallback.
    /// </summary>
    private Action callBack = null;

    private string m_Alert = "The rewarding ads is not avaliable,please check your network settings & try again later.";

    /// <summary>
    /// Volume to restore after a reward ad mutes the audio; captured in OnStart and again just
    /// before each ad.
    /// </summary>
    private float m_Vol=1;

    private void Awake()
    {
        Instance = this;
    }

    protected override void OnStart()
    {
        base.OnStart();

        // These stay attached until OnDestroy, so purchase results that arrive while the popup is
        // open reach it.
        AddIapListener();

        m_Vol = AudioManager.Instance.volume;

        InitBtns();
    }

    private void InitBtns()
    {
        // Only disables and greys buttons and never re-enables them, so it can be run again after
        // every unlock. Owning the full version greys that button and, in All mode, every other
        // item as well; DOKill stops any tween on it.
        bool fullVersionUnlocked = UnlockManager.instance.GetUnlockFullVersion();

        if (fullVersionUnlocked)
        {
            // A disabled Button component stops firing onClick but stays visible, tinted gray.
            btnFullVersion.enabled = false;
            btnFullVersion.GetComponent<Image>().color = Color.gray;
            btnFullVersion.transform.DOKill();
        }

        if (shopType == IapShopType.All)
        {
            if (fullVersionUnlocked || UnlockManager.instance.GetUnlockAllLevel())
            {
                btnAllLevel.enabled = false;
                btnAllLevel.GetComponent<Image>().color = Color.gray;
            }

            if (fullVersionUnlocked || UnlockManager.instance.GetUnlockAllContent())
            {
                btnAllContent.enabled = false;
                btnAllContent.GetComponent<Image>().color = Color.gray;
            }

            if (fullVersionUnlocked || PluginManager.Instance.IsAdRemovedByIAP)
            {
                btnNoAds.enabled = false;
                btnNoAds.GetComponent<Image>().color = Color.gray;
            }
        }
        else if (shopType == IapShopType.Full_Decora)
        {
            btnAllLevel.gameObject.SetActive(false);
        }
        else if (shopType == IapShopType.Full_Level)
        {
            btnAllContent.gameObject.SetActive(false);
        }
    }

    public void OnClickGetFullVersion()
    {
        // This is the popup component's own enabled flag, so each handler does nothing while the
        // popup is disabled.
        if (enabled)
        {
            // In the editor the unlock runs directly, with no store call.
            if (Application.isEditor)
            {
                UnlockedFullVersion();
                return;
            }

            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
                return;
            }


            if (PluginManager.netAvailable)
            {
                // The outcome arrives later through OnPurchaseSuccess or one of the other
                // subscribed events, not as a return value.
                PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.full_version, SkuType.INAPP);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }

    public void OnClickGetAllContent()
    {
        if (enabled)
        {
            if (Application.isEditor)
            {
                UnlockAllContent();
                return;
            }

            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
                return;
            }

            if (UnlockManager.instance.GetUnlockAllContent())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
                return;
            }


            if (PluginManager.netAvailable)
            {
                PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.all_content, SkuType.INAPP);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }

    public void OnClickGetAllLevel()
    {
        if (enabled)
        {
            if (Application.isEditor)
            {
                UnlockAllLevel();
                return;
            }


            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
                return;
            }

            if (UnlockManager.instance.GetUnlockAllLevel())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
                return;
            }

            if (PluginManager.netAvailable)
            {
                PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.all_level, SkuType.INAPP);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }

    public void OnClickGetNoAds()
    {
        if (enabled)
        {
            if (Application.isEditor)
            {
                UnlockNoAds();
                return;
            }


            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
                return;
            }

            if (PluginManager.Instance.IsAdRemovedByIAP)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
                return;
            }

            if (PluginManager.netAvailable)
            {
                PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.no_ads, SkuType.INAPP);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }

    public void OnClickRestore()
    {
        // Restore has no editor shortcut; owned ids come back through OnRestoreQuerySuccess.
        if (enabled)
        {
            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
                return;
            }

            if (PluginManager.netAvailable)
            {
                PluginManager.Instance.iapPlugin.RestoreAllPurchases();
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
            }
        }
    }

    /// <summary>
    /// Must be called before OnClickVideo, which does nothing while the id is null or empty.
    /// </summary>
    public void SetVideoUnlockCallback(string id, Action callBack)
    {
        this.callBack = callBack;
        m_videoId = id;
    }

    public void OnClickVideo()
    {
        if (enabled && !string.IsNullOrEmpty(m_videoId))
        {
            if (Application.isEditor)
            {
                OnUnlocked();
                return;
            }

            if (PluginManager.netAvailable)
            {
                // Audio is muted and the two handlers are attached only when the plugin reports
                // that it showed an ad; otherwise the click has no further effect here.
                if (PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady())
                {
                    m_Vol = AudioManager.Instance.volume;
                    AudioManager.Instance.volume = 0;
                    // Whichever of these fires first detaches both, and OnDestroy detaches them as
                    // well.
                    PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
                    PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
                }
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
            }
        }
    }

    /// <summary>
    /// The arguments are not read; any reward callback runs OnUnlocked, which closes the popup.
    /// </summary>
    void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        RemoveAllVideoListeners();
        OnUnlocked();

        AudioManager.Instance.volume = m_Vol;
    }

    /// <summary>
    /// A rewarded ad closing without a reward only detaches listeners and restores volume; other ad
    /// types are ignored.
    /// </summary>
    void OnAdsRemovedHandler(AdType adType)
    {
        if (adType == AdType.REWARDED)
        {
            RemoveAllVideoListeners();

            AudioManager.Instance.volume = m_Vol;
        }
    }

    void RemoveAllVideoListeners()
    {
        PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the callback still runs inside the close
    /// listener. Clearing callBack means a repeated close event cannot run it twice.
    /// </summary>
    private void OnUnlocked()
    {
        AudioManager.Instance.volume = m_Vol;

        onCloseEvent.AddListener(() =>
        {
            Destroy(gameObject);

            if (callBack != null)
                callBack();

            callBack = null;
        });
        Close();
    }

    /// <summary>
    /// Closes this popup and, when it has closed, destroys it and shows a new IapPopUp, whose Awake
    /// then takes over Instance.
    /// </summary>
    public void OnClickStore()
    {
        if (enabled)
        {
            AudioManager.Instance.volume = m_Vol;

            onCloseEvent.AddListener(() =>
            {
                Destroy(gameObject);
                Show<IapPopUp>("IapPopUp");
            });
            Close();
        }
    }

    #region unity iap
    private void AddIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnPurchaseFailedEvent += OnPurchaseFailed;
        PluginManager.Instance.OnRestoreFailedEvent += OnRestoreFailed;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnPurchaseCancelledEvent += OnPurchaseCancelled;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
        PluginManager.Instance.OnProductsNotReadyEvent += OnProductsNotReady;
    }

    private void RemoveIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnPurchaseFailedEvent -= OnPurchaseFailed;
        PluginManager.Instance.OnRestoreFailedEvent -= OnRestoreFailed;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnPurchaseCancelledEvent -= OnPurchaseCancelled;
        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
        PluginManager.Instance.OnProductsNotReadyEvent -= OnProductsNotReady;
    }

    private void OnPurchaseSuccess(string iapId)
    {
        // Ids are compared with the UnlockManager constants; an unknown id is ignored.
        if (iapId.Equals(UnlockManager.full_version))
        {
            UnlockedFullVersion();
        }
        else if (iapId.Equals(UnlockManager.all_content))
        {
            UnlockAllContent();
        }
        else if (iapId.Equals(UnlockManager.all_level))
        {
            UnlockAllLevel();
        }
        else if (iapId.Equals(UnlockManager.no_ads))
        {
            UnlockNoAds();
        }
    }

    private void OnPurchaseFailed(string iapId)
    {
    }

    private void OnPurchaseCancelled(string iapId)
    {
    }

    private void OnRestoreFailed(string iapId)
    {
    }

    /// <summary>
    /// A full-version id ends the loop, since that unlock also sets ad removal and sends both
    /// unlock events. Other ids each unlock their item and move on. For example, [all_level,
    /// full_version, no_ads] unlocks levels, then the full version, and never reaches no_ads.
    /// </summary>
    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        if (iapIds != null && iapIds.Length > 0)
        {
            for (int i = 0; i < iapIds.Length; i++)
            {
                string pId = iapIds[i];
                if (pId.Equals(UnlockManager.full_version))
                {
                    UnlockedFullVersion();
                    break;
                }

                if (pId.Equals(UnlockManager.all_content))
                {
                    UnlockAllContent();
                    continue;
                }

                if (pId.Equals(UnlockManager.all_level))
                {
                    UnlockAllLevel();
                    continue;
                }

                if (pId.Equals(UnlockManager.no_ads))
                {
                    UnlockNoAds();
                    continue;
                }
            }
        }
    }

    private void OnProductRequestBegin()
    {
        // A BlockLayer covers the screen from the start event of a store request to its end event.
        BlockLayer.Show("BlockLayer");
    }

    private void OnProductRequestEnd()
    {
        BlockLayer.Remove(0.5f);
    }

    private void OnProductsNotReady()
    {

    }

    /// <summary>
    /// Saves and broadcasts only when the item is not yet owned, so repeated success or restore
    /// events send no duplicate events; the buttons are refreshed either way.
    /// </summary>
    private void UnlockedFullVersion()
    {
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
            UnlockManager.instance.SaveUnlockFullVersion();

            PluginManager.Instance.IsAdRemovedByIAP = true;

            Messenger.DispatchEvent("event_unlock_content");
            Messenger.DispatchEvent("event_unlock_level");
        }

        InitBtns();

        // Popups opened for one item close after the unlock, while the All shop stays open with
        // greyed buttons.
        if (shopType != IapShopType.All)
        {
            Close();
        }
    }

    private void UnlockAllContent()
    {
        if (!UnlockManager.instance.GetUnlockAllContent())
        {
            UnlockManager.instance.SaveUnlockAllContent();

            Messenger.DispatchEvent("event_unlock_content");
        }

        InitBtns();

        if (shopType != IapShopType.All)
        {
            Close();
        }
    }

    private void UnlockAllLevel()
    {
        if (!UnlockManager.instance.GetUnlockAllLevel())
        {
            UnlockManager.instance.SaveUnlockAllLevel();

            Messenger.DispatchEvent("event_unlock_level");
        }

        InitBtns();

        if (shopType != IapShopType.All)
        {
            Close();
        }
    }

    /// <summary>
    /// Sets the flag without an ownership check or event and, whatever shopType is, does not close
    /// the popup.
    /// </summary>
    private void UnlockNoAds()
    {
        PluginManager.Instance.IsAdRemovedByIAP = true;

        InitBtns();
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Detaches what OnStart and OnClickVideo attached, so the plugin's events keep no
        // reference to a destroyed popup.
        RemoveIapListener();

        RemoveAllVideoListeners();
    }
}

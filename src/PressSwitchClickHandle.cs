/*
 * Makes a PressSwitch-driven item respect ownership. Start hooks the PressSwitch press, release
 * and click events to this component and subscribes to purchase and reward-ad notifications. Press
 * and click first record the item in the class-wide last-clicked fields, then ask IapManager
 * whether the player owns it. A locked item opens the mini store and its callback is not fired. A
 * reward notification unlocks only the item recorded last. OnDestroy removes both subscriptions.
 */
using UnityEngine.Events;
using UnityEngine;

/// <summary>
/// add to a button to trigger a "on touch ..." event
/// </summary>
public class PressSwitchClickHandle : ClickHandle
{
	/// <summary>
	/// Static, so one pair is shared by every PressSwitchClickHandle but not by the other handle
	/// classes; it holds the last item pressed or clicked. The starting index of -100 matches no
	/// item until something is touched.
	/// </summary>
	private static ItemType curClickedType;

	private static int curClickedItemIdx = -100;

	/// <summary>
	/// sprite touch
	/// </summary>
	private PressSwitch spriteTouch;

	/// <summary>
	/// "on touch down" event
	/// </summary>
	public UnityAction<GameObject> onTouchDown;

	/// <summary>
	/// "on touch up" event
	/// </summary>
	public UnityAction<GameObject> onTouchUp;

	/// <summary>
	/// "on touch click" event
	/// </summary>
	public UnityAction<GameObject> onClick;

	/// <summary>
	/// whether the object is clicked
	/// </summary>
	public bool clicked;

	/// <summary>
	/// The popup canvas.
	/// </summary>
	public Transform popCanvas;

	private void Awake()
	{
	}


	// Use this for initialization
	void Start ()
	{
        IapManager.instance.onPurchaseItemsSuccess += OnPurchaseItemSuccess;

        // Every instance subscribes, so the handler itself must filter by the last-clicked fields.
        PluginManager.Instance.OnAdsRewardHandler += OnRewardShowed;

        spriteTouch = transform.GetComponent<PressSwitch>();
		if (spriteTouch != null)
		{
			spriteTouch.onPress.AddListener (TouchDown);
			spriteTouch.onRelease.AddListener (TouchUp);
			spriteTouch.onClick.AddListener (Click);
		} 
	}


	private void Click()
	{
		curClickedType = type;
		curClickedItemIdx = itemIdx;

		// A locked item stops here and onClick is never raised. A null popCanvas means nothing is
		// shown at all.
		if (!IapManager.instance.CheckRights(type, itemIdx))
		{
			if (popCanvas != null)
			{
				UIManager.ShowMiniStoreUI(popCanvas, this, isDecoration);
			}
			return;
		}
        else
        {
            if (onClick != null)
            {
                onClick(gameObject);
            }
        }
    }

    private void TouchUp()
	{
		if (onTouchUp != null)
		{
			onTouchUp(gameObject);
		}
	}

	/// <summary>
	/// Mirrors Click, so pressing a locked item already opens the store before any release or click
	/// arrives.
	/// </summary>
	private void TouchDown()
	{
		curClickedType = type;
		curClickedItemIdx = itemIdx;

		if (!IapManager.instance.CheckRights(type, itemIdx))
		{
			if (popCanvas != null)
			{
				UIManager.ShowMiniStoreUI (popCanvas, this, isDecoration);
			}
			return;
		}
        else
        {
            if (onTouchDown != null)
            {
                onTouchDown(gameObject);
            }
        }
    }

    /// <summary>
    /// Any purchase success unlocks every subscribed instance, not only the one that opened the
    /// store.
    /// </summary>
    public override void OnPurchaseItemSuccess()
    {
        UnLock();
    }

    /// <summary>
    /// Only the recorded item unlocks. Clearing showingVideoAds ends the ad state that MiniStoreUI
    /// set when the ad started.
    /// </summary>
    public override void OnRewardShowed(string adName, int amount, bool isSkipped)
    {
        if (type == curClickedType && itemIdx == curClickedItemIdx)
        {
            UnLock();
            GameData.instance.showingVideoAds = false;
        }
    }

    /// <summary>
    /// Unsubscribing keeps the long-lived managers from calling into a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        IapManager.instance.onPurchaseItemsSuccess -= OnPurchaseItemSuccess;
        Debug.Log("ScrollRectItemClickHandle.Start2: " + IapManager.instance.onPurchaseItemsSuccess);

        PluginManager.Instance.OnAdsRewardHandler -= OnRewardShowed;
    }
}

/*
 * Adds the same ownership rules to a Toggle in a scroll list. Awake listens for the toggle's value
 * changes, and Start subscribes to purchase and reward-ad notifications. Turning the toggle on
 * records the item as last clicked and reports it through onClickItem. If the player does not own
 * the item, the mini store then opens. A reward for the recorded item unlocks it and can report
 * the item again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// scroll rect item click handle
/// </summary>
public class ScrollRectItemClickHandle : ClickHandle 
{
	/// <summary>
	/// Static per class, so this pair tracks only scroll items; the other handle classes keep their
	/// own.
	/// </summary>
	private static ItemType curClickedType;

	private static int curClickedItemIdx = -100;

	/// <summary>
	/// toggle
	/// </summary>
	private Toggle toggle;

	/// <summary>
	/// "on click" event
	/// </summary>
	public UnityAction<Transform> onClickItem;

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
		toggle = transform.GetComponent<Toggle> ();
		if (toggle != null)
		{
			toggle.onValueChanged.AddListener (OnToggleClick);
		}
	}

	// Use this for initialization
	void Start () 
	{
        IapManager.instance.onPurchaseItemsSuccess += OnPurchaseItemSuccess;

        PluginManager.Instance.OnAdsRewardHandler += OnRewardShowed;
    }

	private void OnToggleClick(bool isOn)
	{
		// Turning a toggle off does nothing.
		if (isOn)
		{
			curClickedType = type;
			curClickedItemIdx = itemIdx;

			if (onClickItem != null)
			{
				// Unlike the touch handles, the callback fires before the rights check, so locked
				// items are reported too.
				onClickItem (transform);
			}

            if (!IapManager.instance.CheckRights (type, itemIdx) && popCanvas != null)
            {
				UIManager.ShowMiniStoreUI (popCanvas, this, isDecoration);
            }
		}
	}

    public override void OnPurchaseItemSuccess()
    {
        UnLock();
    }

    public override void OnRewardShowed(string adName, int amount, bool isSkipped)
    {
        if (type == curClickedType && itemIdx == curClickedItemIdx)
        {
            UnLock();
            GameData.instance.showingVideoAds = false;
            // The item is reported again only when clicked is set; clicked is cleared so the
            // report happens once.
            if (onClickItem != null && clicked)
            {
                onClickItem(transform);
                clicked = false;
            }
        }
    }

    private void OnDestroy()
    {
        // Removes both subscriptions so the managers stop calling a destroyed toggle handle.
        IapManager.instance.onPurchaseItemsSuccess -= OnPurchaseItemSuccess;
        Debug.Log("ScrollRectItemClickHandle.Start2: " + IapManager.instance.onPurchaseItemsSuccess);

        PluginManager.Instance.OnAdsRewardHandler -= OnRewardShowed;
    }

}

/*
 * Gives a SpriteTouch object the same ownership rules and lets it show a lock marker. Start wires
 * the SpriteTouch down, up and click events to this component and subscribes to purchase and
 * reward-ad notifications. Down and click record the item as last clicked, then either open the
 * mini store for a locked item or raise the item's callback. ShowLock(string) replaces a child
 * named lockName with a new copy of a prefab loaded from Resources. SetLockPostion moves that
 * child. A reward for the recorded item unlocks it and can replay onClick once.
 */
using UnityEngine.Events;
using UnityEngine;


/// <summary>
/// add to a button to trigger a "on touch ..." event
/// </summary>
public class SpriteTouchClickHandle : ClickHandle 
{
	/// <summary>
	/// Static, so one pair is shared by every SpriteTouchClickHandle; it holds the last sprite item
	/// touched. The starting index of -100 matches no item until something is touched.
	/// </summary>
	private static ItemType curClickedType;

	private static int curClickedItemIdx = -100;

	/// <summary>
	/// sprite touch
	/// </summary>
	private SpriteTouch spriteTouch;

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

        PluginManager.Instance.OnAdsRewardHandler += OnRewardShowed;

        spriteTouch = transform.GetComponent<SpriteTouch>();
		if (spriteTouch != null)
		{
			spriteTouch.onDown.AddListener (TouchDown);
			spriteTouch.onUp.AddListener (TouchUp);
			spriteTouch.onClick.AddListener (Click);
		}
    }

	/// <summary>
	/// Shows the lock.
	/// </summary>
	protected override void ShowLock()
	{
	}

	/// <summary>
	/// 显示解锁 prefab
	/// </summary>
	public override void ShowLock(string lockPrfab)
	{
		// Removing the existing marker first keeps repeated calls from stacking several lock
		// children.
		Transform oldLock = transform.Find(lockName);
		if (oldLock != null)
		{
			Destroy(oldLock.gameObject);
		}

		// The argument is a path under a Resources folder, loaded anew on each call.
		lockPrefab = Resources.Load<GameObject>(lockPrfab);
		Transform newLock = Instantiate<GameObject>(lockPrefab).transform;
		newLock.name = lockName;
		// Scale and position are set after parenting, so the marker sits at the item's origin at
		// unit scale whatever its world transform was.
		newLock.SetParent(transform);
		newLock.localScale = Vector3.one;
		newLock.localPosition = Vector3.zero;
		// The field is cleared so the loaded prefab is not held between calls.
		lockPrefab = null;
	}

	/// <summary>
	/// 设置 解锁 pos
	/// </summary>
	public override void SetLockPostion(Vector3 pos)
	{
		// If no lock marker has been shown, this does nothing.
		Transform lockTrans = transform.Find(lockName);
		if (lockTrans != null)
		{
			lockTrans.transform.localPosition = pos;
		}
	}

	private void Click()
	{
		curClickedType = type;
		curClickedItemIdx = itemIdx;

		// A locked item opens the store (only when popCanvas is set) and onClick is not raised.
		if (!IapManager.instance.CheckRights (type, itemIdx))
		{
			if (popCanvas != null)
			{
				UIManager.ShowMiniStoreUI (popCanvas, this, isDecoration);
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
			onTouchUp (gameObject);
		}
	}

	/// <summary>
	/// Pressing a locked item already opens the store, before the release or click arrives.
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
    /// Any purchase success unlocks every subscribed instance.
    /// </summary>
    public override void OnPurchaseItemSuccess()
    {
        UnLock();
    }

    public override void OnRewardShowed(string adName, int amount, bool isSkipped)
    {
        // Only the recorded item unlocks. Clearing showingVideoAds ends the ad state set when the
        // ad started.
        if (type == curClickedType && itemIdx == curClickedItemIdx)
        {
            UnLock();
            GameData.instance.showingVideoAds = false;
            // onClick is replayed only when clicked is set, and clicked is cleared so the replay
            // happens once.
            if (onClick != null && clicked)
            {
                onClick(transform.gameObject);
                clicked = false;
            }
        }
    }

    private void OnDestroy()
    {
        IapManager.instance.onPurchaseItemsSuccess -= OnPurchaseItemSuccess;
        Debug.Log("ScrollRectItemClickHandle.Start2: " + IapManager.instance.onPurchaseItemsSuccess);

        PluginManager.Instance.OnAdsRewardHandler -= OnRewardShowed;
    }
}

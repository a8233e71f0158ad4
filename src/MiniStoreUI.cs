/*
 * Runs the small store popup for a locked item. It offers a switch to the main store or a free
 * unlock by watching a reward ad. The main-store path plays the out animation and, through
 * ScheduleManager, creates the main store beside this popup and destroys the popup. The free path
 * destroys the popup only if an ad was shown. It then calls AddEventHandle on the item's
 * clickHandle, and the unlock itself arrives later through that item's reward handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MiniStoreUI : StoreUI
{
	private Button mainShopBtn;
	private Button getitFreeBtn;

	public ClickHandle clickHandle;

	/// <summary>
	/// Static, so the MainStore prefab is loaded from Resources once and reused by every popup.
	/// </summary>
	private static GameObject shoppingPrefab = null;

	private void Awake()
	{
		mainShopBtn = transform.Find("BtnMainShop").GetComponent<Button>();
		getitFreeBtn = transform.Find("BtnGetitFree").GetComponent<Button>();

		mainShopBtn.onClick.AddListener (OnMainShopBtn);
		getitFreeBtn.onClick.AddListener (OnGetitFreeBtn);
	}

	private void Start()
	{
		Init();

		animator.SetTrigger ("in");
		showing = true;
	}
	
	private void OnMainShopBtn()
	{
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
		animator.SetTrigger ("out");

		// The popup is destroyed only inside this scheduled callback, after the out trigger has
		// been set.
		ScheduleManager.Schedule(() => {
			if (shoppingPrefab == null) {
				shoppingPrefab = Resources.Load<GameObject>("Prefabs/MainStore");
			}

			GameObject mainStore = GameObject.Instantiate (shoppingPrefab);
			mainStore.transform.SetParent(this.transform.parent);
			mainStore.transform.localScale = Vector3.one;
			// These offsets push each edge 2000 units past the parent, e.g. an 800-unit-wide
			// parent gives a 4800-unit-wide store.
			mainStore.transform.GetComponent<RectTransform>().offsetMin = new Vector2(-2000, -2000);
			mainStore.transform.GetComponent<RectTransform>().offsetMax = new Vector2(2000, 2000);
			MainStoreUI storeUI = mainStore.GetComponent<MainStoreUI>();
			// A prefab without MainStoreUI gets one added, so its buttons are still wired.
			if (storeUI == null)
			{
				mainStore.AddComponent<MainStoreUI>();
			}

			DragAndScale.usefull = true;
			Destroy(this.gameObject);
		}, 0.5f, false, 1f);
	}

	private void OnGetitFreeBtn()
	{
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
		bool flag = PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady();
		
		if (flag == true)
		{
			DragAndScale.usefull = true;
			// Destroy takes effect at the end of the frame, so detaching removes the popup from
			// the hierarchy at once.
			transform.gameObject.transform.parent = null; //奇怪.... 删除的物体，脚本依然存在
			Destroy(gameObject);

			if (clickHandle != null)
			{
				clickHandle.AddEventHandle();
			}
		}

		// The result is stored even when false, so showingVideoAds stays true only while an ad is
		// actually showing.
		GameData.instance.showingVideoAds = flag;
	}

	/// <summary>
	/// 如果是装饰品的话，就显示购买全部装饰品按钮
	/// </summary>
	public void ShowDecoBtn()
	{
		showDeco = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		showing = false;
	}
}

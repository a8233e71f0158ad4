/*
 * Runs the decoration step: it fills a horizontal scroll list with icons for one category, sets
 * the cup sprite and the in-cup asset URLs, and hooks the next button. Switching a category toggle
 * rebuilds the list. Clicking an icon adds a decoration, but only when the icon is fully in view
 * and IapManager.CheckRights allows it. The next button captures foodBase and then cupBase into
 * displays and painters for later steps, then moves to the Eat step. ShowItems must run before any
 * click, because OnClickItem reads the item's index from its name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Module1_UnicornIceCream
{
	/// <summary>
	/// 选择装饰
	/// </summary>
	public class Step13 : StepBase
	{
		public Transform scrollRect;
		public Transform scrollItem;
		public Transform itemsParent;
		public Transform drawSprinkles;
		public GameObject waterInCup;
		public GameObject iceInCup;
		public GameObject icecreamInCup;
		public ScreenCaptureRect decorationCapture;
		[Space]
		public SpriteRenderer nextStepBaseDisplay;//碗的截图
		public SpriteRenderer nextStepDecorationDisplay;
		[Space]
		public RenderTexturePainter eatStepBasePainter;
		public RenderTexturePainter eatStepCupPainter;//吃冰的步骤的碗
		[Space]
		public Transform foodBase;
		public Transform cupBase;
		/// <summary>
		/// Default ice asset URL; Start assigns it to iceInCup only when it is not empty.
		/// </summary>
		public string iceFilePath = "UNICORN/11/candy_cup/3.png";
		public string waterFilePath;
		public string icecreamFilePath;
		private string sortName;
		private int itemIndex;
		private RectTransform selectedItem;
		/// <summary>
		/// Default cup sprite path, used unless the parent UnicornSundaeIceCream supplies a
		/// non-empty cupFilePath1.
		/// </summary>
		private string cupFilePath = "UI/UNICORN/1/cup4";

		private void Start ()
		{
			base.Start ();
			// Points the static DragAndScale.dragRect at this step's Canvas/DragRect; if that
			// child is missing, Find returns null and this line throws.
			DragAndScale.dragRect = transform.Find ("Canvas/DragRect").GetComponent<RectTransform> ();
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Selection bar move in.mp3"));
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Time to decorate.mp3"));

			// Opens on the Fruit category; ShowItems also sets GameData.instance.itemType, which
			// OnClickItem later passes to CheckRights.
			ShowItems ("Fruit");
			ScrollItems ();
			_nextButtonClick += nextButtonClick;

			if (GetComponentInParent<UnicornSundaeIceCream> ().cupFilePath1.Length>0) {
				cupFilePath = GetComponentInParent<UnicornSundaeIceCream> ().cupFilePath1;
			}
			// Each asset is assigned only when its path is non-empty, so an empty inspector field
			// keeps whatever the prefab already has.
			if (cupFilePath.Length > 0) {
				cupBase.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> (cupFilePath);
			}
			if (waterFilePath.Length > 0) {
				waterInCup.GetComponent<DynamicAsset> ().url = waterFilePath;
			}
			if (iceFilePath.Length > 0) {
				iceInCup.GetComponent<DynamicAsset> ().url = iceFilePath;
			}
			if (icecreamFilePath.Length > 0) {
				icecreamInCup.GetComponent<DynamicAsset> ().url = icecreamFilePath;
			}
		}
		
		private void Update ()
		{
		
		}

		public void OnSortToggle (Toggle toggle)
		{
			// A toggle group also fires for the toggle being switched off, so only the newly
			// active toggle rebuilds the list; its GameObject name is the category, e.g. "Candy".
			if (!toggle.isOn)
				return;
			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Click button.mp3"));
			ShowItems (toggle.gameObject.name);
			ScrollItems ();

			// Resets the sprinkle selection to 0 whenever the category changes.
			drawSprinkles.GetComponent<DrawSprinkle> ().displayIndex = 0;
		}

		private void ScrollItems ()
		{
			ScheduleManager.Schedule (delegate {
				ScrollRectHelper.instance.ScrollToLeft (scrollRect.GetComponent<RectTransform> (), itemsParent.GetComponent<RectTransform> ());
			}, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE, false, 1f);
		}

		void SetItemType (string pSortName)
		{
			// Names outside these three cases leave itemType unchanged.
			switch (pSortName) {
			case "Sprinkles":
				GameData.instance.itemType = ItemType.eUnicornDecoSprinkles;
				break;
			case "Fruit":
				GameData.instance.itemType = ItemType.eUnicornDecoFruit;
				break;
			case "Candy":
				GameData.instance.itemType = ItemType.eUnicornDecoCandy;
				break;
			}
		}

		private void ShowItems (string pSortName)
		{
			SetItemType (pSortName);
			// Lowercased so icon paths and the cases in showDecoration match, e.g. "Fruit" becomes
			// "fruit".
			sortName = pSortName.ToLower ();
			Debug.Log ("sortName: " + sortName);
			UIManager.DestroyChildren (itemsParent);
			int index = 1;
			int showIndex = 0;
			int lockIndex = 0;
			// Loads icons numbered from 1 (fruit1, fruit2, …) until a load returns null, so the
			// numbering must have no gaps; item names are 0-based, one less than the resource
			// number.
			while (true) {
				Sprite sprite = GetIconSprite (sortName, index);
				if (sprite != null) {
					GameObject item = Object.Instantiate (scrollItem.gameObject);
					Transform tItem = item.transform;
					tItem.SetParent (itemsParent);
					tItem.localScale = Vector3.one;
					item.name = showIndex.ToString ();
					item.SetActive (true);

					Image icon = tItem.Find ("Icon").GetComponentInChildren<Image> ();
					icon.sprite = sprite;

					ScrollRectItemClickHandle clickHandle = null;
					clickHandle = item.transform.GetComponent<ScrollRectItemClickHandle> ();
					if (clickHandle == null) {
						clickHandle = item.AddComponent<ScrollRectItemClickHandle> ();
					}

					Transform popCanvas = GameObject.Find ("Canvas/ShopCanvas").transform;
					clickHandle.popCanvas = popCanvas;
					clickHandle.onClickItem = OnClickItem;
					// lockIndex counts up with showIndex, so each item's lock index equals its
					// name.
					clickHandle.InitLock (GameData.instance.itemType, lockIndex);
					index++;
					showIndex++;
					lockIndex++;
				} else {
					break;
				}
			}

			GridLayoutGroup gridLayout = itemsParent.GetComponent<GridLayoutGroup> ();
			RectTransform itemsParentRect = itemsParent.GetComponent<RectTransform> ();
			// Width is count × (cell + spacing) + left and right padding; for example 5 items,
			// cell 100, spacing 20, padding 10 + 10 gives 620.
			itemsParentRect.sizeDelta = new Vector2 (showIndex * (gridLayout.cellSize.x + gridLayout.spacing.x) + gridLayout.padding.left + gridLayout.padding.right, gridLayout.cellSize.y);
			Vector2 pivot;
			pivot.x = 0f;
			pivot.y = 0.5f;
			// A left-middle pivot and anchors make the list grow rightward from the scroll area's
			// left edge.
			itemsParentRect.pivot = pivot;
			itemsParentRect.anchorMin = pivot;
			itemsParentRect.anchorMax = pivot;
		}

		bool FullVisible (Transform subRect, Transform rect)
		{
			bool ret = false;
			Vector3[] itemArr = new Vector3[4];
			Vector3[] rectArr = new Vector3[4];
			subRect.GetComponent<RectTransform> ().GetWorldCorners (itemArr);
			rect.GetComponent<RectTransform> ().GetWorldCorners (rectArr);
			// Corner 0 is bottom-left and corner 2 is top-right; only x is compared, with a 5-unit
			// world tolerance on each side.
			if (itemArr [0].x > rectArr [0].x - 5 && itemArr [2].x < rectArr [2].x + 5) {
				ret = true;
			}
			return ret;
		}

		private void OnClickItem (Transform clickedItem)
		{
			Transform selectedItem = null;
			int itemCount = itemsParent.childCount;
			for (int i = 0; i < itemCount; i++) {	
				selectedItem = itemsParent.GetChild (i);
			}

			// An item named "2" gives itemIndex 3, which becomes resource number 3 in
			// showDecoration.
			int showIndex = int.Parse (clickedItem.name);
			int lockIndex = showIndex;
			if (FullVisible (clickedItem, scrollRect) && IapManager.instance.CheckRights (GameData.instance.itemType, lockIndex)) {
				this.selectedItem = clickedItem.GetComponent<RectTransform> ();
				itemIndex = showIndex + 1;
				showDecoration (sortName, itemIndex);
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Click button.mp3"));
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath (voices10));
			}
			else {
				var scrollRectItemLock = clickedItem.GetComponent<ScrollRectItemClickHandle> ();
				// A hidden or locked item only sets the handler's clicked flag.
				scrollRectItemLock.clicked = true;
			}
		}

		private Sprite GetIconSprite (string sortName, int index)
		{
			string path = "UI/decoration/icon/";
			path += sortName + "/" + sortName + index;
			if (string.IsNullOrEmpty (path))
				return null;
			return Resources.Load<Sprite> (path);
		}

		private void showNormalDecoration (string pSortName, int pItemIndex)
		{
			// Clones the Food/<category> template, keeps the folder part of its URL and swaps the
			// file name; for example …/fruit1.png becomes …/fruit3.png. Every click adds another
			// clone, and earlier ones remain.
			GameObject template = transform.Find ("Food/" + pSortName).gameObject;
			GameObject newDeco = Instantiate (template);
			string url = template.GetComponent<DynamicAsset> ().url;
			string[] urlSplit = url.Split (new string[]{ "/" }, System.StringSplitOptions.None);
			string filePath = string.Empty;
			for (int i = 0; i < urlSplit.Length - 1; i++) {
				filePath += urlSplit [i] + "/";
			}
			filePath += pSortName + pItemIndex + ".png";
			newDeco.GetComponent<DynamicAsset> ().autoLoad = true;
			newDeco.GetComponent<DynamicAsset> ().url = filePath;
			newDeco.GetComponent<DynamicAsset> ().LoadSprite ();

			newDeco.transform.parent = template.transform.parent;
			newDeco.transform.position = template.transform.position;
			newDeco.SetActive (true);
		}

		private void showDecoration (string pSortName, int pItemIndex)
		{
			Debug.Log ("showDecoration: " + pSortName + pItemIndex);
			showNextButton ();
			switch (pSortName) {
			case "icing":
				showNormalDecoration (pSortName, pItemIndex);
				break;
			case"syrup":
				showNormalDecoration (pSortName, pItemIndex);
				break;
			case"candy":
				showNormalDecoration (pSortName, pItemIndex);
				break;
			case"fruit":
				showNormalDecoration (pSortName, pItemIndex);
				break;
			case"sprinkles":
				drawSprinkles.GetComponent<DrawSprinkle> ().displayIndex = itemIndex;
				break;
			case"coating":
				showNormalDecoration (pSortName, pItemIndex);
				break;
			default:
				showNormalDecoration (pSortName, pItemIndex);
				break;
			}
		}

		private void nextButtonClick ()
		{
			// The targets are cleared before each capture, so each image holds only its own root:
			// foodBase first, then cupBase.
			decorationCapture.ClearAllCaptureTarget ();
			decorationCapture.AddCaptureTarget (foodBase);
			decorationCapture.outPutSprite = nextStepBaseDisplay;
			decorationCapture.outPutPainter = eatStepBasePainter;
			decorationCapture.Capture ();

			decorationCapture.ClearAllCaptureTarget ();
			decorationCapture.AddCaptureTarget (cupBase);
			decorationCapture.outPutSprite = nextStepDecorationDisplay;
			decorationCapture.outPutPainter = eatStepCupPainter;
			decorationCapture.Capture ();

			decorationCapture.ClearAllCaptureTarget ();
			goStep ("Eat").GetComponent<StepEatFood> ().waterFilePath = waterFilePath;
		}
	}
}

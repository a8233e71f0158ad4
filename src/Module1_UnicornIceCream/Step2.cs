/*
 * Runs the drink-filling step: it builds a scroll list of twelve flavor machines with a press
 * handler on each faucet. Holding the faucet of a flavor marked made in PlayerPrefs shows its
 * flow. If that faucet is within 1 world unit of the bowl horizontally, the bowl's liquid mask
 * rises every 1/30 s and the next button appears at full height. Releasing stops the filling. An
 * unmade flavor instead records its name on the parent and opens step 3. OnIceCreamMakeDone later
 * saves it, refreshes the machines and scrolls to it. The name arrays line up by flavor position.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace Module1_UnicornIceCream
{
	//	选择水
	public class Step2 : StepBase
	{
		public string cupFilePath = string.Empty;
		public GameObject cup;
		public GameObject cupPos;
		public GameObject iceCreamList;
		public GameObject waterInBowl;
		public Transform scrollRect;
		public Transform scrollItem;
		public Transform itemsParent;
		private int machineIndex;
		private int itemIndex;
		private RectTransform selectedItem;
		private bool nextShowed;
		private GameObject makedIcecream;

		private string[] iceCreamInConeNames = new string[] {
			"strawberry",
			"grape",
			"kiwi-fruit",
			"orange",
			"cherry",
			"mint",
			"lemon",
			"mango",
			"watermelon",
			"carambola",
			"raspberry",
			"banana"
		};
		private string[] iceCreamInSpoonNames = new string[] {
			"strawberry",
			"grape",
			"kiwi-fruit",
			"orange",
			"cherry",
			"mint",
			"lemon",
			"mango",
			"watermelon",
			"carambola",
			"raspberry",
			"banana"
		};
		private string[] iceCreamListIcon = new string[] {
			"strawberry",
			"grape",
			"kiwi-fruit",
			"orange",
			"cherry",
			"mint",
			"lemon",
			"mango",
			"watermelon",
			"carambola",
			"raspberry",
			"banana"
		};
		private string[] flows = new string[] {
			"strawberry",
			"grape",
			"kiwi",
			"orange",
			"cherry",
			"mint",
			"lemon",
			"mango",
			"watermelon",
			"carambola",
			"raspberry",
			"banana"
		};

		/// <summary>
		/// -1 means no flavor is being made; saveIceCream writes nothing while it stays negative.
		/// </summary>
		private int makeIndex = -1;

		private void Start ()
		{
			base.Start ();
			cup.transform.position = cupPos.transform.position;
			if (cupFilePath.Length > 0) {
				cup.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> (cupFilePath);
			}
			// Marks the first four flavors as made on every Start, so those are always pourable.
			for (int i = 0; i < 4; i++) { //只需要4个image，所以设置为已解锁
				string iceCreamName = iceCreamInConeNames [i];
				string key = "Maked_" + iceCreamName;
				PlayerPrefs.SetInt (key, 1);
			}
			// The list is built after 0.5 s, and machine states and scrolling follow after 1 s, so
			// the items exist before ScrollItems runs.
			ScheduleManager.Schedule (delegate {
				ShowItems ();
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Slide the sight.mp3"));
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Add different flavors of slushy to your cup.mp3"));
			}, 0.5f, false, 1f);

			ScheduleManager.Schedule (delegate {	
				checkIceCream ();
				ScrollItems ();
			}, 1f, false, 1f);

			_nextButtonClick += nextButtonClick;
		}

		private void Update ()
		{
		}

		private void ScrollItems ()
		{
			ScheduleManager.Schedule (delegate {
				ScrollRectHelper.instance.ScrollToLeft (scrollRect.GetComponent<RectTransform> (), itemsParent.GetComponent<RectTransform> ());
			}, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE, false, 1f);
		}

		private void ShowItems ()
		{
			UIManager.DestroyChildren (itemsParent);
			int index = 0;
			int showIndex = 0;
			int lockIndex = 0;
			// GetIconPath returns null once index reaches the array length, so exactly twelve
			// items are built, named "0" to "11".
			while (true) {
				string iconPath = GetIconPath (index);
				if (iconPath != null) {
					GameObject item = UnityEngine.Object.Instantiate (scrollItem.gameObject);
					DynamicAsset icon = item.transform.Find ("Icon").GetComponent<DynamicAsset> ();
					icon.url = iconPath;
					icon.LoadSprite ();
					DynamicAsset water = item.transform.Find ("Water").GetComponent<DynamicAsset> ();
					// The Water child uses the same machine folder with a "1" suffix, e.g.
					// strawberry1.png.
					water.url = "UNICORN/2/machine/" + iceCreamListIcon [index] + "1.png";
					water.LoadSprite ();

					Transform tItem = item.transform;
					tItem.SetParent (itemsParent);
					tItem.localScale = Vector3.one;
					item.name = showIndex.ToString ();
					item.SetActive (true);

					GameObject faucet = item.transform.Find ("Faucet").gameObject;
					PressSwitchClickHandle clickPress = null;
					clickPress = faucet.transform.GetComponent<PressSwitchClickHandle> ();
					if (clickPress == null) {
						clickPress = faucet.AddComponent<PressSwitchClickHandle> ();
					}
					Transform popCanvas = GameObject.Find ("Canvas/ShopCanvas").transform;
					clickPress.popCanvas = popCanvas;
					// Pressing and releasing the faucet drive OpenMachine and CloseMachine; the
					// handler finds the index through the faucet's parent name.
					clickPress.onTouchDown += OpenMachine;

					clickPress.onTouchUp += CloseMachine;
					clickPress.InitLock (ItemType.eUnicornFoodDrink, lockIndex,false);
					clickPress.SetLockScale (new Vector3 (3f, 3f, 1f));
					index++;
					showIndex++;
					lockIndex++;
				} else {
					break;
				}
			}
			GridLayoutGroup gridLayout = itemsParent.GetComponent<GridLayoutGroup> ();
			RectTransform itemsParentRect = itemsParent.GetComponent<RectTransform> ();
			itemsParentRect.sizeDelta = new Vector2 (showIndex * (gridLayout.cellSize.x + gridLayout.spacing.x) + gridLayout.padding.left + gridLayout.padding.right, gridLayout.cellSize.y);
			Vector2 pivot;
			pivot.x = 0f;
			pivot.y = 0.5f;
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
			if (itemArr [0].x > rectArr [0].x - 5 && itemArr [2].x < rectArr [2].x + 5) {
				ret = true;
			}
			return ret;
		}

		public void OpenMachine (GameObject go)
		{
			Debug.Log ("OpenMachine");

			// go is the Faucet, so its parent item's name gives the flavor index.
			int newMachineIndex = int.Parse (go.transform.parent.name);
			Debug.Log ("iceCreamName: " + iceCreamInConeNames [newMachineIndex]);
			string iceCreamName = iceCreamInConeNames [newMachineIndex];
			string key = "Maked_" + iceCreamName;
			// An unmade flavor hides the next button and goes to step 3; makeIndex remembers which
			// flavor OnIceCreamMakeDone should save.
			if (PlayerPrefs.GetInt (key) <= 0) {
				GetComponentInParent<UnicornSundaeIceCream> ().fruitName = iceCreamListIcon [newMachineIndex];
				goStep (3);
				nextShowed = false;
				hideNextButton ();
				makeIndex = newMachineIndex;

				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Click button.mp3"));
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Let's start to make a new flavor.mp3"));
			} else {
				Vector3 machineWorldPos = go.transform.TransformPoint (Vector3.zero);
				Vector3 cupWorldPos = waterInBowl.transform.position;
				Debug.Log ("machineWorldPos.x: " + machineWorldPos.x);
				Debug.Log ("cupPos.x: " + cupWorldPos.x);

				GameObject flow = go.transform.parent.Find ("Flow").gameObject;
				flow.SetActive (true);
				int newMachindIndex = int.Parse (go.transform.parent.name);
				// Switching to a different machine empties the bowl mask, so the new color fills
				// from zero; the same machine keeps its level.
				if (machineIndex == newMachindIndex) {
				} else {
					machineIndex = int.Parse (go.transform.parent.name);
					waterInBowl.GetComponent<SpriteTextureRectMaskRotation> ().maskSize.height = 0f;
				}
				// The flows array differs from the others only at "kiwi", so flow files use that
				// spelling.
				string path = "UNICORN/2/flow_" + flows [machineIndex] + "3.png";
				flow.GetComponent<DynamicAsset> ().url = path;

				go.GetComponent<Image> ().enabled = false;
				go.transform.parent.Find ("FaucetOn").GetComponent<Image> ().enabled = true;
				// Pours only when the faucet is within 1 world unit of the bowl horizontally; for
				// example faucet x 2.3 and bowl x 1.6 gives 0.7, so it pours.
				if (Mathf.Abs (machineWorldPos.x - cupWorldPos.x) <= 1f) { //往碗对准了
					Debug.Log ("OK");
					pouringWater ();
					AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Press keyboard.mp3"));
				}
				machineIndex = int.Parse (go.transform.parent.name);
			}
		}

		public void CloseMachine (GameObject go)
		{
			Debug.Log ("CloseMachine");
			go.GetComponent<Image> ().enabled = true;
			go.transform.parent.Find ("FaucetOn").GetComponent<Image> ().enabled = false;

			GameObject flow = go.transform.parent.Find ("Flow").gameObject;
			flow.SetActive (false);
			// Stops the repeating DropWater started in pouringWater, so the level holds while the
			// faucet is up.
			CancelInvoke ("DropWater");
		}

		private void OnClickItem (Transform clickedItem)
		{
			Transform selectedItem = null;
			int itemCount = itemsParent.childCount;
			for (int i = 0; i < itemCount; i++) {	
				selectedItem = itemsParent.GetChild (i);
			}
			int showIndex = int.Parse (clickedItem.name);
			int lockIndex = showIndex;
			if (FullVisible (clickedItem, scrollRect) && IapManager.instance.CheckRights (GameData.instance.itemType, lockIndex)) {
				this.selectedItem = clickedItem.GetComponent<RectTransform> ();
				itemIndex = showIndex + 1;

				int newMachineIndex = int.Parse (clickedItem.name);
				Debug.Log ("iceCreamName: " + iceCreamInConeNames [newMachineIndex]);
				string iceCreamName = iceCreamInConeNames [newMachineIndex];
				string key = "Maked_" + iceCreamName;
				if (PlayerPrefs.GetInt (key) <= 0) {
					GetComponentInParent<UnicornSundaeIceCream> ().fruitName = iceCreamListIcon [itemIndex - 1];
					goStep (3);
					makeIndex = newMachineIndex;

					AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Click button.mp3"));
					AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Let's start to make a new flavor.mp3"));
				} else {
					Sequence s = DOTween.Sequence ();
				}

			} else {
				
			}
		}

		/// <summary>
		/// Each call adds 4.05 / 60 = 0.0675; at 30 calls a second it reaches 4.05 after 60 calls,
		/// about 2 s of holding. nextShowed makes the button and voice fire once.
		/// </summary>
		private void DropWater ()
		{
			float height = 4.05f;
			waterInBowl.GetComponent<SpriteTextureRectMaskRotation> ().maskSize.height += height / 60f;
			if (waterInBowl.GetComponent<SpriteTextureRectMaskRotation> ().maskSize.height >= height && !nextShowed) {
				nextShowed = true;
				showNextButton ();
				AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetVoiceOverPath ("Good job.mp3"));
			}
		}

		/// <summary>
		/// 飞出水，并让水位升高
		/// </summary>
		private void pouringWater ()
		{

			AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Pouring juice.mp3"));

			Sequence s = DOTween.Sequence ();
			s.AppendCallback (delegate {
				// The bowl texture comes from the current machineIndex, then DropWater repeats
				// every 1/30 s.
				string filePath = "UNICORN/2/mix/" + iceCreamInConeNames [machineIndex] + ".png";
				waterInBowl.GetComponent<DynamicAsset> ().url = filePath;
				waterInBowl.SetActive (true);
				InvokeRepeating ("DropWater", 0f, 1f / 30f);
			});
			s.AppendInterval (2f);
			s.AppendCallback (delegate {
				
			});
		}

		private string GetIconPath (int index)
		{
			// Returning null past the last flavor is what ends the ShowItems loop.
			if (index >= iceCreamListIcon.Length)
				return null;
			string path = "UNICORN/2/machine/";
			path += iceCreamListIcon [index] + ".png";
			Debug.Log ("filePath: " + path);
			if (string.IsNullOrEmpty (path))
				return null;

			return path;
		}

		private void checkIceCream ()
		{
			// Child i of iceCreamList is matched to flavor i, so the list must have at most twelve
			// children.
			for (int i = 0; i < iceCreamList.transform.childCount; i++) {
				GameObject icecream = iceCreamList.transform.GetChild (i).gameObject;
				string iceCreamName = iceCreamInConeNames [i];
				string key = "Maked_" + iceCreamName;
				if (PlayerPrefs.GetInt (key) > 0) {
					// Remembers the machine just made so that PlayParticles can attach to it.
					if (i == makeIndex) {
						makedIcecream = icecream;
					}
					icecream.transform.Find ("Icon").GetComponent<DynamicAsset> ().url = "UNICORN/2/machine/" + iceCreamListIcon [i] + ".png";
					icecream.transform.Find ("Icon").GetComponent<DynamicAsset> ().LoadSprite ();
					icecream.transform.Find ("Up").GetComponent<DynamicAsset> ().url = "UNICORN/2/machine/" + "machine_up.png";
					icecream.transform.Find ("Up").GetComponent<DynamicAsset> ().LoadSprite ();
					icecream.transform.Find ("Water").gameObject.SetActive (true);
				} else {
					// Unmade machines show the _make icon and a "+" top, and their water is
					// hidden.
					icecream.transform.Find ("Icon").GetComponent<DynamicAsset> ().url = "UNICORN/2/machine/" + iceCreamListIcon [i] + "_make.png";
					icecream.transform.Find ("Icon").GetComponent<DynamicAsset> ().LoadSprite ();
					icecream.transform.Find ("Up").GetComponent<DynamicAsset> ().url = "UNICORN/2/machine/" + "+.png";
					icecream.transform.Find ("Up").GetComponent<DynamicAsset> ().LoadSprite ();
					icecream.transform.Find ("Water").gameObject.SetActive (false);
				}
			}
		}

		private void saveIceCream (int pIndex)
		{
			// Writes the made flag for makeIndex, not pIndex.
			if (makeIndex >= 0) {
				string iceCreamName = iceCreamInConeNames [makeIndex];
				string key = "Maked_" + iceCreamName;
				PlayerPrefs.SetInt (key, 1);
			}
		}

		private void PlayParticles ()
		{
			if (makedIcecream != null) {
				GameObject go = Instantiate <GameObject> (Resources.Load<GameObject> ("Particle2/Prefab/Dec"));
				// The particle is parented to the made machine's Up child and drawn at sorting
				// order 4.
				go.transform.parent = makedIcecream.transform.Find ("Up").transform;
				go.transform.localPosition = Vector3.zero;
				go.GetComponent<Particle2DSystem> ().sortingOrder = 4;
				go.GetComponent<Particle2DSystem> ().Play ();
			}
		}

		public void OnIceCreamMakeDone ()
		{
			// Saving must come before checkIceCream, so the new flavor shows as made and
			// makedIcecream is set before PlayParticles runs.
			saveIceCream (makeIndex);
			checkIceCream ();
			PlayParticles ();

			GridLayoutGroup gridLayout = itemsParent.GetComponent<GridLayoutGroup> ();
			RectTransform itemsParentRect = itemsParent.GetComponent<RectTransform> ();
			// For example makeIndex 5, cell 200, spacing 20, left padding 10: 5 × 220 + 10 − 100 −
			// 40 = 970, so the list shifts to x −970.
			float targetX = makeIndex * (gridLayout.cellSize.x + gridLayout.spacing.x) + gridLayout.padding.left - gridLayout.cellSize.x / 2f - 40f;
			Vector2 src =itemsParent.GetComponent<RectTransform> ().anchoredPosition;
			itemsParent.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-targetX, src.y);
		}

		public void OnIcecreamSelect (GameObject go)
		{
		}

		private void nextButtonClick ()
		{

			// Passes the mix texture of the last machine used; machineIndex starts at 0, so
			// strawberry is used if no faucet was pressed.
			goStep (11).GetComponent<Step11> ().waterFilePath = "UNICORN/2/mix/" + iceCreamInConeNames [machineIndex] + ".png";
		}
	}
}

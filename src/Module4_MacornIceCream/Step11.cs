/*
 * Runs step 11, in which six rolls are piped from a bag whose textures follow the colour index
 * stored on the parent MacaronIceCreamSandwich. Start slides the bag in and enables its drag. Each
 * time the bag's collider reaches a roll's round marker, OnBagEnterRound reveals that roll, lowers
 * the bag's filling and moves the marker on. The sixth roll shows the next button and sets
 * currRound, so the bag's next tween-back also slides it out of view. The next button leads to
 * step 12.
 */
using UnityEngine;
using DG.Tweening;

namespace Module4_MacornIceCream {
	public class Step11 : StepBase {
		public GameObject papper;
		public GameObject papperLine;
		public GameObject bag;
		public GameObject roll1;
		public GameObject roll2;
		public GameObject roll3;
		public GameObject roll4;
		public GameObject roll5;
		public GameObject roll6;
		private GameObject nextRound;
		private GameObject currRound;
		private int rollIndex;
		/// <summary>
		/// Used when the parent's index is not above zero. It selects the bag and roll texture
		/// files.
		/// </summary>
		private int mixColorIndex = 5;
		private Vector3 mixInSpoonOriPos = Vector3.zero;
		private Vector3 bagOriPos = Vector3.zero;
		// Use this for initialization
		void Start () {
			base.Start ();
			int _mixColorIndex = GetComponentInParent<MacaronIceCreamSandwich>().mixColorIndex;
			if (_mixColorIndex > 0) {
				mixColorIndex = _mixColorIndex;
			}
			ScheduleManager.Schedule(()=>{
				bag.transform.Find("Water").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step3/2/bag_cream" + mixColorIndex + ".png";
			}, .1f);
			// With index 2 this sets roll2.png under step4 on all six rolls. The line above sets
			// bag_cream2.png on the bag's filling 0.1 s after Start.
			string assetPath = "macorn_ice_cream/step4/roll" + mixColorIndex + ".png";
			roll1.GetComponent<DynamicAsset>().url = assetPath;
			roll2.GetComponent<DynamicAsset>().url = assetPath;
			roll3.GetComponent<DynamicAsset>().url = assetPath;
			roll4.GetComponent<DynamicAsset>().url = assetPath;
			roll5.GetComponent<DynamicAsset>().url = assetPath;
			roll6.GetComponent<DynamicAsset>().url = assetPath;
			UIManager.instance.LockScreen(1);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			bag.transform.DOBlendableMoveBy(new Vector3(-4, 0, 0), 1).OnComplete(()=>{
				bagOriPos = bag.transform.position;
				papperLine.SetActive(true);
				enableDrag(bag);
			});
			bag.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			bag.GetComponent<SpriteDrag>().OnTweenBackAction += OnTweenBackAction;
			_nextButtonClick += nextButtonClick;
		}

		private void ShowRound(GameObject rollObj) {
			if (rollObj != null) {
				rollObj.transform.Find("Round").gameObject.SetActive(true);
			}
		}

		private void HideRound(GameObject rollObj) {
			if (rollObj != null) {
				rollObj.transform.Find("Round").gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Receives the bag's collider object. The roll is chosen by the parent name of the
		/// collider its ColliderEvent hit, so a marker under "Roll3" reveals roll3 and shows
		/// roll4's marker. Any other name does nothing.
		/// </summary>
		public void OnBagEnterRound(GameObject bagCollider) {
			Debug.Log("round: " + bagCollider.GetComponent<ColliderEvent>().colliderTarget.transform.parent.name);
			switch (bagCollider.GetComponent<ColliderEvent>().colliderTarget.transform.parent.name) {
			case "Roll1":
				ingredientsInSpoonAction(roll1);
				HideRound(roll1);
				ShowRound(roll2);
				break;
			case "Roll2":
				ingredientsInSpoonAction(roll2);
				HideRound(roll2);
				ShowRound(roll3);
				break;
			case "Roll3":
				ingredientsInSpoonAction(roll3);
				HideRound(roll3);
				ShowRound(roll4);
				break;
			case "Roll4":
				ingredientsInSpoonAction(roll4);
				HideRound(roll4);
				ShowRound(roll5);
				break;
			case "Roll5":
				ingredientsInSpoonAction(roll5);
				HideRound(roll5);
				ShowRound(roll6);
				break;
			case "Roll6":
				// Roll6 has no following marker. Instead, the next button appears and currRound is
				// set for OnTweenBackAction.
				ingredientsInSpoonAction(roll6, true);
				HideRound(roll6);
				showNextButton();
				currRound = roll6;
				break;
			}
		}

		private void OnDragEndAction(SpriteDrag spriteDrag) {
			Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
			switch (spriteDrag.gameObject.name) {
			case "Bag":
				break;
			}
		}

		private void OnTweenBackAction(SpriteDrag spriteDrag) {
			// Until roll6 is done, a tween back adds nothing. After that, the bag also slides 4
			// units right, which undoes its 4-unit slide-in.
			if (currRound == roll6) {
				bag.transform.DOBlendableMoveBy(new Vector3(4, 0, 0), 1);
			}
		}

		private void spoonAction() {
			DG.Tweening.Sequence sequence = DOTween.Sequence();
			float roundX = 0;
			float roundY = 0;
			if (!roll1.active) {
				roundX = roll1.transform.position.x;
				roundY = roll1.transform.position.y;
			} else if (!roll2.active) {
				roundX = roll2.transform.position.x;
				roundY = roll2.transform.position.y;
			} else if (!roll3.active) {
				roundX = roll3.transform.position.x;
				roundY = roll3.transform.position.y;
			} else if (!roll4.active) {
				roundX = roll4.transform.position.x;
				roundY = roll4.transform.position.y;
			} else if (!roll5.active) {
				roundX = roll5.transform.position.x;
				roundY = roll5.transform.position.y;
			} else if (!roll6.active) {
				roundX = roll6.transform.position.x;
				roundY = roll6.transform.position.y;
			}
			roundX += 1.2f;
			roundY += 1.2f;
			float factor = Vector3.Distance(bag.transform.position, new Vector3(roundX, roundY, 0)) / Vector3.Distance(bag.transform.position, roll3.transform.position);
			sequence.Append(bag.transform.DORotate(new Vector3(0, 0, -45), .1f));
			sequence.Append(bag.transform.DOMove(new Vector3(roundX, roundY, 0), 1 * factor));
			sequence.AppendCallback(()=>{
				mixInSpoonAction(bag);
			});
		}

		private void ingredientsInSpoonAction(GameObject ingInBowl, bool endAction = false) {
			ingInBowl.SetActive(true);
			// Turns on both the object and its SpriteRenderer, so the roll shows even if either
			// was off.
			ingInBowl.GetComponent<SpriteRenderer>().enabled = true;
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring suace.mp3"));
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10));
			// Each roll takes 11.08/24, about 0.46, off the filling mask's height, so all six
			// together remove 2.77.
			bag.transform.Find("Water").GetComponent<SpriteTextureRectMaskRotation>().maskSize.height -= 11.08f / 24;
		}

		private void mixInSpoonAction(GameObject pBag) {
			rollIndex++;
			switch (rollIndex) {
			case 1:
				ingredientsInSpoonAction(roll1);
				break;
			case 2:
				ingredientsInSpoonAction(roll2);
				break;
			case 3:
				ingredientsInSpoonAction(roll3);
				break;
			case 4:
				ingredientsInSpoonAction(roll4);
				break;
			case 5:
				ingredientsInSpoonAction(roll5);
				break;
			case 6:
				ingredientsInSpoonAction(roll6);
				break;
			}
		}

		private void allActionEnd() {
			bag.transform.DOBlendableMoveBy(new Vector3(4, 0, 0), 1);
		}

		protected virtual void nextButtonClick() {
			goStep(12);
		}
	}
}

/*
 * Runs the first step, in which sugar is added with a spoon and three eggs are separated one after
 * another over a splitter. Start slides the tools in and hooks one drag-end handler to the spoon
 * and all three eggs. A dropped egg is moved above the splitter and made tappable. Tapping it
 * plays the crack frames, sends the egg and splitter away, and then brings the splitter back for
 * the next egg. After the third egg the plate leaves, and the next button leads to step 2.
 */
using UnityEngine;
using DG.Tweening;

namespace Module4_MacornIceCream {
	public class Step1 : StepBase {
		public GameObject bowl;
		public GameObject eggPlate;
		public GameObject egg1;
		public GameObject egg2;
		public GameObject egg3;
		public GameObject sugarBox;
		public GameObject sugarSpoon;
		public GameObject sugarInSpoon;
		public GameObject sugarInBowl;
		public GameObject eggInBowl;
		public GameObject splitter;
		public GameObject yolk;
		// Use this for initialization
		void Start () {
			base.Start ();
			UIManager.instance.LockScreen(2);
			// The splitter enables egg1's drag once it has slid in. sugarInSpoonAction enables
			// that same drag again after the sugar is added.
			ShowSplitter(egg1);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			eggPlate.transform.DOBlendableMoveBy(new Vector3(-7, 0, 0), 1).OnComplete(()=>{
				FingerScript.doJumpFinger(finger.transform, egg1.transform.TransformPoint(Vector3.zero), yolk.transform.position, 1.4f);
			});
			sugarBox.transform.DOBlendableMoveBy(new Vector3(-7.35f, 0, 0), 1);
			sugarSpoon.transform.DOBlendableMoveBy(new Vector3(-7.35f, 0, 0), 1);
			sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			egg1.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			egg2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			egg3.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			_nextButtonClick += OnNextButtonClick;
		}
		
		// Update is called once per frame
		void Update () {
			
		}

		/// <summary>
		/// Hides the yolk left from the previous egg and slides the splitter 5.4 units left over 1
		/// s. Only after that does it let the given egg be dragged.
		/// </summary>
		private void ShowSplitter(GameObject egg) {
			yolk.SetActive(false);
			splitter.transform.DOBlendableMoveBy(new Vector3(-5.4f, 0, 0), 1).OnComplete(()=>{
				enableDrag(egg);
			});
		}

		/// <summary>
		/// Undoes ShowSplitter's 5.4-unit move and returns the duration, so eggSplit can time the
		/// plate's exit to match it.
		/// </summary>
		private float HideSplitter(float time = 1f) {
			splitter.transform.DOBlendableMoveBy(new Vector3(5.4f, 0, 0), time);
			return time;
		}

		/// <summary>
		/// Only the three egg names react. Touch on the tapped egg is disabled after its split
		/// starts.
		/// </summary>
		public void OnClickSingle(GameObject go) {
			Debug.Log("OnClickSingle 4");
			FingerScript.HideFinger(finger);
			switch (go.name) {
			case "Egg1":
			case "Egg2":
			case "Egg3":
				eggSplit(go);
				disableTouch(go);
				break;
			}
		}

		/// <summary>
		/// The SpriteDrag of each matched object is disabled once its action starts, so each gets
		/// one drop.
		/// </summary>
		private void OnDragEndAction(SpriteDrag spriteDrag) {
			Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
			FingerScript.HideFinger(finger);
			switch (spriteDrag.gameObject.name) {
			case "SugarSpoon":
				sugarSpoonAction();
				spriteDrag.enabled = false;
				break;
			case "Egg1":
				eggAction(egg1);
				spriteDrag.enabled = false;
				break;
			case "Egg2":
				eggAction(egg2);
				spriteDrag.enabled = false;
				break;
			case "Egg3":
				eggAction(egg3);
				spriteDrag.enabled = false;
				break;
			}
		}

		private void sugarSpoonAction() {
			Sequence sequence = DOTween.Sequence();
			// The target is 3 units above the bowl's sugar, shifted right by half the spoon
			// collider's width minus 0.3. For a 2-unit-wide collider that is 0.7 units right.
			sequence.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2 - 0.3f, sugarInBowl.transform.position.y + 3, 0), 2));
			sequence.AppendCallback(()=>{
				sugarInSpoonAction(sugarSpoon);
			});
		}

		private void sugarInSpoonAction(GameObject pSugarSpoon) {
			// Lowers the spoon's sugar to 0.5 above the bowl sugar. It then swaps the spoon's
			// sugar for the bowl sugar while the spoon hides and the sugar box slides 3 units out.
			sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y + 0.5f, 0), 1).OnComplete(()=>{
				sugarSpoon.SetActive(false);
				sugarBox.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 2).OnComplete(()=>{
					egg1.GetComponent<SpriteDrag>().enabled = true;
				});
				sugarInSpoon.SetActive(false);
				sugarInBowl.SetActive(true);
			});
		}

		private void eggAction(GameObject egg) {
			Debug.Log("eggAction4: " + egg.name);
			// Switches to the whole-egg picture and shifts the collider to match. The egg is then
			// placed 0.55 left of and 1.49 above the splitter's yolk.
			egg.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/egg0.png";
			egg.GetComponent<BoxCollider2D>().offset = new Vector2(0.09f, 0.69f);
			Vector2 offset = new Vector2(-0.55f, 1.49f);
			Vector3 yokePos = transform.Find("Splitter/Yolk").transform.position;
			egg.transform.DOMove(new Vector3(yokePos.x + offset.x, yokePos.y + offset.y, 0), 1).OnComplete(()=>{
				enableTouch(egg);
				if (egg == egg1) {
					FingerScript.doUpdownFinger(finger.transform, egg.transform.TransformPoint(Vector3.zero) + new Vector3(0, 1, 0));
				}
			});
		}

		private void eggSplit(GameObject egg) {
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Egg break.mp3"));
			Sequence sequence = DOTween.Sequence();
			sequence.AppendCallback(()=>{
				egg.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/egg1.png";
			});
			sequence.AppendInterval(.1f);
			sequence.AppendCallback(()=>{
				egg.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/egg2.png";
			});
			sequence.AppendInterval(.1f);
			sequence.AppendCallback(()=>{
				egg.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/egg3.png";
			});
			sequence.AppendInterval(.1f);
			sequence.AppendCallback(()=>{
				yolk.SetActive(true);
			});
			GameObject eggInSplitter = transform.Find("Splitter/Egg").gameObject;
			sequence.AppendInterval(.1f);
			sequence.AppendCallback(()=>{
				eggInSplitter.SetActive(true);
				eggInSplitter.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/0.png";
			});
			sequence.AppendInterval(.1f);
			sequence.AppendCallback(()=>{
				eggInSplitter.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/1.png";
			});
			sequence.AppendInterval(.1f);
			sequence.AppendCallback(()=>{
				eggInSplitter.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/2.png";
				eggInBowl.SetActive(true);
			});
			// AppendInterval reads hideTime when the sequence is built. This 2 s wait therefore
			// matches the 2 s splitter slide that HideSplitter runs inside the callback.
			float hideTime = 2f;
			sequence.AppendInterval(1f);
			sequence.AppendCallback(()=>{
				eggInSplitter.SetActive(false);
				egg.transform.DOBlendableMoveBy(new Vector3(10, 0, 0), 1);
				hideTime = HideSplitter(hideTime);
				if (egg == egg3) {
					eggPlate.transform.DOBlendableMoveBy(new Vector3(8, 0, 0), hideTime);
				}
			});
			sequence.AppendInterval(hideTime);
			sequence.AppendCallback(()=>{
				if (egg == egg1) {
					ShowSplitter(egg2);
				} else if (egg == egg2) {
					ShowSplitter(egg3);
				} else if (egg == egg3) {
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
					showNextButton();
				}
			});
		}

		private void OnNextButtonClick() {
			goStep(2);
		}
	}
}

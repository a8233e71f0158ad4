/*
 * Runs step 10. The membrane slides in and the player drags the paper onto the plate. On drop, the
 * loose paper is swapped for the plate's paper, the membrane slides to the shared exit position,
 * and the next button leads to step 11.
 */
using UnityEngine;
using DG.Tweening;

namespace Module4_MacornIceCream {
	public class Step10 : StepBase {
		public GameObject plate;
		public GameObject membrane;
		public GameObject papperInPlate;
		public GameObject papper;

		// Use this for initialization
		void Start () {
			base.Start ();
			UIManager.instance.LockScreen(1);
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
			membrane.transform.DOBlendableMoveBy(new Vector3(-4.8f, 0, 0), 1).OnComplete(()=>{
				enableDrag(papper);
				// The hint finger sweeps from 1 to 3 units left of the paper, which shows the drag
				// direction.
				FingerScript.doMoveFinger(finger.transform, papper.transform.position + new Vector3(-1, 0, 0), papper.transform.position + new Vector3(-3, 0, 0), 1.4f);
			});
			papper.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
			_nextButtonClick += OnNextButtonClick;
		}
		
		// Update is called once per frame
		void Update () {
			
		}

		private void OnDragEndAction(SpriteDrag spriteDrag) {
			FingerScript.HideFinger(finger);
			Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
			switch (spriteDrag.gameObject.name) {
			case "Papper":
				papperAction();
				// The paper's drag is turned off after its single drop.
				spriteDrag.enabled = false;
				break;
			}
		}

		private void papperAction() {
			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pull plastic wrap.mp3"));
			papper.transform.DOMove(papperInPlate.transform.position, 1).OnComplete(()=>{
				papperInPlate.SetActive(true);
				papper.SetActive(false);
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Paper tear.mp3"));
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
				membrane.transform.DOMoveX(exitPositionX, exitTime);
				showNextButton();
			});
		}

		private void OnNextButtonClick() {
			goStep(11);
		}
	}
}

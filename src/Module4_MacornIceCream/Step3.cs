/*
 * Runs a pouring step: the griddle slides beside the bowl and the scoop slides in; dragging the
 * scoop ends in a pour onto the griddle, which then becomes tappable. Tapping shakes the griddle
 * for 2 s while its flour fades into the bowl, then the griddle slides out and step 4 starts; the
 * next button also goes to step 4.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;

namespace Module4_MacornIceCream {
	public class Step3 : StepBase {  
		public GameObject griddle;
		public GameObject scoop;
		public GameObject bowl;
		public GameObject flourInBowl;
		public GameObject flourInGriddle;

		// Use this for initialization
		void Start () {  
			base.Start ();

            // Input stays locked until the griddle arrives; the unlock runs in the griddle's
            // completion, without waiting for the scoop.
            UIManager.instance.LockScreen();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // The griddle cannot be tapped until flour has been poured onto it.
            griddle.GetComponent<SpriteTouch>().enabled = false;
			griddle.transform.DOMoveX (bowl.transform.position.x + 1, 1).OnComplete (() => {
				scoop.transform.DOBlendableMoveBy (new Vector3(-4,0,0), 1).OnComplete (() => {
					FingerScript.doJumpFinger (finger.transform, scoop.transform.TransformPoint(Vector3.zero), griddle.transform.position, 1.4f);
				});
                UIManager.instance.UnlockScreen();
 			});

			scoop.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEndAction; 

			_nextButtonClick += OnNextButtonClick;
		}
		
		// Update is called once per frame
		void Update () {  
			
		}
        public void OnClickSingle(GameObject go){
			switch (go.name) {
			case "Griddle":
				griddleAction ();
				// Touch is disabled right after the first tap so the shake cannot restart.
				disableTouch (griddle);
				FingerScript.HideFinger(finger);
				break;
			default:
				break;
			}
		}
			
		/// <summary>
		/// Only the object named Scoop reacts, and its drag is disabled so the pour happens once.
		/// </summary>
		private void OnDragEndAction(SpriteDrag spriteDrag){
			Debug.Log ("OnDragEndAction: " + spriteDrag.gameObject.name);
			switch (spriteDrag.gameObject.name) {
			case "Scoop":
				scoopAction ();
				spriteDrag.enabled = false;
				FingerScript.HideFinger(finger);
				break;
			default:
				break;
			}
		}

		private void scoopAction(){
			Sequence seq = DOTween.Sequence ();
			// Target x is griddle x plus half the scoop collider width minus 0.3, one unit above
			// the griddle; then the scoop tilts to 45 degrees before pouring.
			seq.Append (scoop.transform.DOMove (new Vector3 (griddle.transform.position.x+scoop.GetComponent<BoxCollider2D>().size.x/2-0.3f,
				griddle.transform.position.y+1,
				0), 1));
			seq.Append (scoop.transform.DORotate (new Vector3 (0, 0, 45), 1));

			seq.AppendCallback (() => {
				flourInScoopAction (scoop);
			});
			
		}


		private void flourInScoopAction(GameObject pScoop){
			Debug.Log ("flourInScoopAction");

			// Moves the scoop 8 units right, out of view, while the flour appears on the griddle.
			scoop.transform.DOBlendableMoveBy (new Vector3 (8, 0, 0), 1);
           
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour Cereal.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));

            flourInGriddle.SetActive (true);
			enableTouch (griddle);
			FingerScript.doUpdownFinger (finger.transform, griddle.transform.TransformPoint(Vector3.zero));
		}

		/// <summary>
		/// Stops the shake and particles, hides the griddle's flour fully, then slides the griddle
		/// out and starts step 4 when that move completes.
		/// </summary>
		private void GriddleActionEnd()
        {            
			griddle.GetComponent<EllipseLinearAction> ().enabled = false;
			griddle.transform.Find ("GriddleSugar").GetComponent<Particle2DSystem> ().Stop ();
			griddle.transform.Find ("GriddleSugar").gameObject.SetActive (false);
			flourInGriddle.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 0);
			griddle.transform.DOMoveX (exitPositionX, exitTime).OnComplete(() => {
				goStep(4);
			});
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
        }

		private void griddleAction(){
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake bowl.mp3"));
            
            griddle.transform.Find ("GriddleSugar").GetComponent<Particle2DSystem> ().Play ();            
            griddle.GetComponent<EllipseLinearAction> ().enabled = true;

			// Over 2 s the griddle flour fades to 0.3 alpha while the bowl flour fades from 0 to
			// 1.
			flourInGriddle.GetComponent<SpriteRenderer> ().DOFade (0.3f, 2);
			flourInBowl.SetActive (true);
			flourInBowl.GetComponent<SpriteRenderer> ().color = new Color (1, 1, 1, 0);
			flourInBowl.GetComponent<SpriteRenderer> ().DOFade (1, 2);

			// Invoke calls by method name, so renaming GriddleActionEnd breaks this silently; the
			// 2 s matches the fades.
			Invoke ("GriddleActionEnd", 2);
		}

		private void OnNextButtonClick(){
			goStep (4);
		}
	}
}

/*
 * Runs a mixing step: the bowl slides in, pressing the mixer's button starts a DOTween sequence
 * that swaps the bowl image four times at 3 s intervals and lights one progress star each time.
 * The sequence then turns the mixer off, moves the spoon out, centers and pulses the bowl and
 * shows the next button, which leads to step 3.
 */
using UnityEngine;
using DG.Tweening;

namespace Module4_MacornIceCream {
	public class Step2 : StepBase {  
		public GameObject bowl;
		public GameObject spoon1;
		public GameObject mixtureInBowl;
		public GameObject TurnButton;

		/// <summary>
		/// True from turn-on until the sequence's finishing callback turns the mixer off.
		/// </summary>
		private bool working ;
		// Use this for initialization
		void Start () {  
			base.Start ();

            UIManager.instance.LockScreen(2);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Moving glass.mp3"));

			// The button becomes touchable and the finger hint appears only once the 1 s move
			// ends.
			bowl.transform.DOMove (new Vector3 (-0.274f, -2.15f, 0), 1).OnComplete (() => {
				enableTouch(TurnButton);
				FingerScript.doUpdownFinger (finger.transform, TurnButton.transform.TransformPoint (Vector3.zero));
			});
            _nextButtonClick += nextButtonClick;
		}

		// Update is called once per frame
		void Update () {  
		}

		public void OnClickSingle(GameObject go){
			switch (go.name) {
			case "TurnButton":
                turnOnSpoon1();

                FingerScript.HideFinger (finger);
                break;
            default:
                break;
            }
        }
        private void turnOnSpoon1()
        {
            // A second press while mixing is ignored.
            if (working) return;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Press keyboard.mp3"));
            working = true;
            spoon1.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/off.png";
            spoon1.transform.Find("Spoon").gameObject.SetActive(false);
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(true);
            spoon1.GetComponentInChildren<Animator>().enabled = true;            
            mix();
        }
        
        private void turnOffSpoon1()
        {
            working = false;            
            spoon1.GetComponentInChildren<Animator>().enabled = false;
            spoon1.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/on.png";
            spoon1.transform.Find("Spoon").gameObject.SetActive(true);
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(false);            
        }

		/// <summary>
		/// Appends a 3 s wait then a callback for one stage; pStep is captured per call, e.g. pStep
		/// 1 shows bowl_egg2.png and Star1.
		/// </summary>
		private void mix(int pStep, Sequence seq){
			string mixNameHead = "macorn_ice_cream/step1/bowl_egg";
			string mixNameTail = ".png";

			seq.AppendInterval (3);
			seq.AppendCallback (() => {
				string mixName = mixNameHead + (pStep+1) + mixNameTail;
                mixtureInBowl.GetComponent<DynamicAsset>().url = mixName;
                transform.Find("Progress/Star" + (pStep)).gameObject.SetActive(true);
                AudioManager.Instance.PlaySoundEffect( AudioPathManager.Instance.GetSoundPath("Magic effect.mp3") );
            });
        }

		private void mix(){
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"), 1, true);
            Sequence mixSeq = DOTween.Sequence ();
			int step = 1;
			// step++ passes 1, 2, 3 and 4, so images 2 to 5 and stars 1 to 4 appear at 3, 6, 9 and
			// 12 s.
			mix (step++, mixSeq);
			mix (step++, mixSeq);
			mix (step++, mixSeq);
			mix (step++, mixSeq);

			// Runs after the fourth stage: stops the looping mix sound and resets the mixer's
			// look.
			mixSeq.AppendCallback (() => {
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
                turnOffSpoon1();
			});
			mixSeq.AppendInterval (0.5f);
			// Spoon leaves, then the bowl moves to the origin, grows to 1.5 and settles back to 1
			// before the next button shows.
			mixSeq.Append (spoon1.transform.DOMoveX (exitPositionX, exitTime));
			mixSeq.Append (bowl.transform.DOMove (Vector3.zero, 1));
			mixSeq.Append(bowl.transform.DOScale(1.5f,0.5f));
			mixSeq.Append(bowl.transform.DOScale(1f,1f));
			mixSeq.AppendCallback (() => {
                showNextButton();
			});
		}

        private void nextButtonClick()
        {
            goStep(3);
        }
    }
}

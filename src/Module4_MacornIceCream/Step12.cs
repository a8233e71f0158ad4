/*
 * Runs the baking step: the mold moves into the machine, the player turns the temperature knob and
 * then the time knob, and a timed run swaps the mold's mix image in stages before the mold comes
 * back out and the next button appears. Control passes through tween callbacks: PutMoldToMachine
 * leads to the two knob clicks in OnClickSingle, then StartMachine, Progressing ticks,
 * StopMachine, OpenMachineDoor and GetMoldFromMachine. Each stage starts only from the end of the
 * one before it. Progressing and StopMachine share the time counter, and the door and mold return
 * to positions recorded before they moved.
 */
using UnityEngine;
using DG.Tweening;

namespace Module4_MacornIceCream
{
	public class Step12: StepBase
	{
        public GameObject mold;
		public GameObject machineDoor;
        public GameObject machinePanel;
		public GameObject machineTimeBtn;
		public GameObject machineTempBtn;
		public GameObject machineTime;
		public GameObject machineTemp;
		public GameObject mixInMold;

		/// <summary>
		/// Elapsed run time. Each Progressing tick adds 0.1, and the machine stops once it reaches
		/// totalTime.
		/// </summary>
		float time;
        float totalTime = 16;
        bool machingWorking;

		/// <summary>
		/// Fallback colour set, replaced only when the parent reports a value above zero. It
		/// selects which roll image series is loaded.
		/// </summary>
		int mixColorIndex = 5;
        Vector3 moldOriPos;
		/// <summary>
		/// Door position to return to on opening. CloseMachineDoor records it just before sliding
		/// the door to x = 0.
		/// </summary>
		Vector3 machineDoorOpenPos;

		// Use this for initialization
		void Start ()
		{
            base.Start();

            int _mixColorIndex = GetComponentInParent<MacaronIceCreamSandwich>().mixColorIndex;
            if(_mixColorIndex > 0){ mixColorIndex = _mixColorIndex; }
			// With the default index 5 this loads roll5_1.png, the first stage of the series that
			// bake advances to _2 through _5.
			mixInMold.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step5_oven/roll" + mixColorIndex + "_1.png";

			machineDoorOpenPos = machineDoor.transform.position;
            // Starts the whole chain. Everything after this runs from tween callbacks and button
            // clicks.
            PutMoldToMachine();

			_nextButtonClick += nextButtonClick;
		}

		// Update is called once per frame
		void Update ()
		{
		}

		public void OnClickSingle(GameObject go)
		{
			Debug.Log("go.name: "+go.name);
            FingerScript.HideFinger(finger);

			switch (go.name)
			{
				case "MachineTimeBtn":
					disableTouch(machineTimeBtn);
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Clock wind-up.mp3"), 1, 0);
					machineTimeBtn.transform.DORotate(new Vector3(0, 0, -180), 1).OnComplete(()=>{
						AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"), 1, 0);
						AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(new string[]{ "Wow you are very talented.mp3", "Sweet.mp3" }), 1, 0);

						// Copies the knob's -180° onto the dial, the starting angle that
						// Progressing turns back to 0° as the run completes.
						machineTime.transform.rotation = machineTimeBtn.transform.rotation;
                        Sequence s = DOTween.Sequence();
                        s.AppendInterval(1);
						// The run starts only after the panel has shrunk and been hidden, one
						// second after the knob finished turning.
						s.Append(machinePanel.transform.DOScale(Vector3.zero, 1).OnComplete(()=>{
                            machinePanel.SetActive(false);

							StartMachine();
						}));
					});
					break;
				case "MachineTempBtn":
					AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Clock wind-up.mp3"), 1, 0);
					machineTempBtn.transform.DORotate(new Vector3(0, 0, -150), 1).OnComplete(()=>{
						AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"), 1, 0);
						AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(new string[]{ "Wow you are very talented.mp3", "Sweet.mp3" }), 1, 0);
						machineTemp.transform.rotation = machineTempBtn.transform.rotation;
					});

					// These lines run as soon as the click arrives, without waiting for the knob
					// rotation, so the time knob and its hint appear while the temperature knob is
					// still turning.
					disableTouch(machineTempBtn);
					enableTouch(machineTimeBtn);
					FingerScript.doUpdownFinger(finger.transform, machineTimeBtn.transform.position);
					break;
				default:
					break;
			}
		}

        void PutMoldToMachine()
        {
            // Recorded so GetMoldFromMachine can return the mold to its original height.
            moldOriPos = mold.transform.position;
            Sequence s = DOTween.Sequence();
            s.AppendInterval(1);
            s.Append(mold.transform.DOMoveY(0.1f, 1));
			s.OnComplete(()=>{
				CloseMachineDoor();
				// Starts the panel at half size so the following DOScale produces a pop-up from
				// 0.5 to 1.
				machinePanel.transform.localScale = new Vector3(.5f, .5f, 1f);
				machinePanel.SetActive(true);
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Window pop up.mp3"), 1, 0);
				machinePanel.transform.DOScale(Vector3.one, .5f).OnComplete(()=>{
					enableTouch(machineTempBtn);
                    FingerScript.doUpdownFinger(finger.transform, machineTempBtn.transform.position);
				});
			});
        }

		void GetMoldFromMachine()
		{
			Sequence s = DOTween.Sequence();
			s.AppendInterval(.2f);
			s.Append(mold.transform.DOMoveY(moldOriPos.y, 1));
			s.AppendCallback(()=>{
				showNextButton();
			});
		}

		void CloseMachineDoor()
		{
			// Records the open position before closing. OpenMachineDoor later tweens back to this
			// x.
			machineDoorOpenPos = machineDoor.transform.position;
			machineDoor.transform.DOMoveX(0, 1);
		}

		void OpenMachineDoor()
		{
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open and close door.mp3"), 1, 0);
			machineDoor.transform.DOMoveX(machineDoorOpenPos.x, 1).OnComplete(()=>{
				GetMoldFromMachine();
			});
		}

        /// <summary>
        /// Appends a wait of totalTime / 4 (4 s for 16), then swaps to image pStep + 1.
        /// StartMachine's calls 1 to 4 therefore show _2 at 4 s, _3 at 8 s, _4 at 12 s and _5 at 16
        /// s.
        /// </summary>
        void bake(int pStep, Sequence seq)
        {
            string mixNameHead = "macorn_ice_cream/step5_oven/roll" + mixColorIndex + "_";
            string mixNameTail = ".png";

            seq.AppendInterval(totalTime / 4);
            seq.AppendCallback(()=>{
                string mixName = mixNameHead + (pStep + 1) + mixNameTail;
                mixInMold.GetComponent<DynamicAsset>().url = mixName;
            });
        }

		void Progressing()
		{
			Debug.Log("Progressing");
			time += .1f;
			// Rotates the dial from -180° toward 0°. For example, time 8 of 16 gives -180 + 90 =
			// -90°.
			machineTime.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180 + 180 * time / totalTime));
			if (time >= totalTime)
			{
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"), 1, 0);
				AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1, 0);
				StopMachine();
			}
		}

        void StartMachine()
        {
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));

            machingWorking = true;
			// The first tick comes after 1 s and then every 0.1 s. About 160 ticks reach 16, so
			// the run ends roughly 17 s after starting, just after the last bake image swap.
			InvokeRepeating("Progressing", 1, .1f);

            Sequence s = DOTween.Sequence();
            bake(1, s);
            bake(2, s);
            bake(3, s);
            bake(4, s);
        }

        void StopMachine()
		{
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));

			machingWorking = false;
			// Cancelling here stops further ticks. Without it, every later tick would pass the
			// time check again and re-run StopMachine and the door opening.
			CancelInvoke("Progressing");
			OpenMachineDoor();
		}

		protected virtual void nextButtonClick()
		{
			goStep(13);
		}
	}
}

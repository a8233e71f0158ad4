/*
 * Runs the freezing step: the filled mold drops into a freezer, the player closes the door and
 * presses start, then must press again inside a time window to freeze the ice correctly.
 * Progressing, driven by InvokeRepeating, fills a slider and changes state at set thresholds.
 * Stopping between 0.7 and 0.85 sets frozenSuccess; going past 0.85 over-freezes the mold, and
 * reaching 1 stops the machine on its own. StopMachine opens the door and returns the mold. A
 * success shows the next button, while a failure resets the state and runs Comeout again for a
 * retry.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Module1_UnicornIceCream
{
    public class Step5 : StepBase
    {
        public GameObject mold;
        public GameObject machineDoor;
        public GameObject machineBtn;
        public GameObject freeze;
        public GameObject waterInMold1;
        public GameObject waterInMold2;
        public GameObject waterInMold3;
        public GameObject waterInMold4;
        public GameObject progress;
        public GameObject statesOk;

        /// <summary>
        /// True between StartMachine and StopMachine; decides whether a button press starts or
        /// stops the machine.
        /// </summary>
        private bool machingWorking;
        /// <summary>
        /// Mold position before it drops into the machine; recorded in PutMoldToMachine so
        /// GetMoldFromMachine can return it.
        /// </summary>
        private Vector3 moldOriPos;
        /// <summary>
        /// Door position recorded just before it closes, used as the target when it reopens.
        /// </summary>
        private Vector3 machineDoorOpenPos;
        /// <summary>
        /// Set true only while the slider is in [0.7, 0.85). Set false at 0.85 or above, and at 1.
        /// </summary>
        private bool frozenSuccess;
        /// <summary>
        /// One-shot guards so the success and warning sounds play once per run and not on every
        /// tick; ResetOriData clears them.
        /// </summary>
        private bool playSuccess;
        private bool playWarning;

		private int bowlIndex = 1;

        void Start()
        {
            base.Start();
        }

        protected override void Comeout()
        {
            base.Comeout();
            int index = GetComponentInParent<UnicornSundaeIceCream>().iceMoldIndex;
            if (index > 0)
            {
                bowlIndex = index;
            }
            // Uses the same path and layer-suffix mapping as Step4, so the mold shows the same
            // water sections that were poured.
            mold.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/" + bowlIndex + ".png";
		    waterInMold1.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/water"+ bowlIndex + "_1.png";
		    waterInMold2.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/water"+ bowlIndex + "_3.png";
		    waterInMold3.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/water"+ bowlIndex + "_4.png";
		    waterInMold4.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/water"+ bowlIndex + "_2.png";

            progress.GetComponent<Slider>().value = 0;

            PutMoldToMachine();
            // Comeout runs again after a failed freeze, so removing the handler before adding it
            // keeps nextButtonClick subscribed only once.
            _nextButtonClick -= nextButtonClick;
            _nextButtonClick += nextButtonClick;
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            frozenSuccess = false;
            playSuccess = false;
            playWarning = false;
            machingWorking = false;
            statesOk.SetActive(false);
        }

        void Update()
        {

        }

        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);
            switch (go.name) {
            case "MachineStartBtn":
                // The button is locked after each press and re-enabled only by CloseMachineDoor or
                // when the slider reaches 0.7, so once the machine is running it can be pressed
                // only inside or after the success window.
                disableTouch(machineBtn);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Press keyboard.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sweet.mp3"));
                    if (machingWorking)
                {
                    StopMachine();
                }
                else
                {
                    StartMachine();
                        FingerScript.HideFinger(finger);
                }
                break;

            case "MachineDoor":
                CloseMachineDoor();
                FingerScript.HideFinger(finger);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open and close door.mp3"));

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
                break;

            default:
                break;
            }
        }

        private void PutMoldToMachine()
        {
            // Captured before the drop, so on a retry it is taken again at the position the mold
            // returned to.
            moldOriPos = mold.transform.position;
            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(1f);
            sequence.Append(mold.transform.DOMoveY(0.5f, 1));
            sequence.OnComplete(() =>
            {
                Vector3 uppingPoint = machineBtn.transform.TransformPoint(Vector3.zero);
                // The finger hint is placed 2 units above the start button's centre, though the
                // door is what is enabled here.
                uppingPoint = new Vector3(uppingPoint.x, uppingPoint.y + 2f, 0);
                enableTouch(machineDoor);
					FingerScript.doUpdownFinger(finger.transform, uppingPoint);
            });
        }

        private void GetMoldFromMachine()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(0.2f);
            sequence.Append(mold.transform.DOMoveY(moldOriPos.y, 1));
            sequence.AppendCallback(delegate ()
            {
                if (frozenSuccess)
                {
                    showNextButton();
                }
                else
                {
                    ResetOriData(gameObject);
                    Comeout();
                }
            });
        }

        private void CloseMachineDoor()
        {
            disableTouch(machineDoor);
            machineDoorOpenPos = machineDoor.transform.position;
            // The door slides to world x 0 to close; the start button becomes tappable only after
            // the slide ends.
            machineDoor.transform.DOMoveX(0, 1).OnComplete(() => {
                enableTouch(machineBtn);
                Vector3 pointA = machineBtn.transform.TransformPoint(Vector3.zero);
				FingerScript.doUpdownFinger(finger.transform, pointA);
            });
        }

        private void OpenMachineDoor()
        {
            disableTouch(machineBtn);
            // Stops the alarm, which was started with PlayMusic; StopMachine also stops it by
            // path.
            AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetSoundPath("Digital alarm clock warning.mp3"));
               AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open and close door.mp3"));
               if (frozenSuccess)
               {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
               }

            machineDoor.transform.DOMoveX(machineDoorOpenPos.x, 1).OnComplete(()=>
            {
                GetMoldFromMachine();
            });
        }

        /// <summary>
        /// Runs every 0.1 s, starting 1 s after StartMachine, and adds 0.01 per call. With a 0–1
        /// slider, 0.7 comes after 70 calls (about 8 s from the press), 0.85 after about 9.5 s, and
        /// 1 after about 11 s, when the machine stops itself.
        /// </summary>
        private void Progressing()
        {
            Debug.Log("Progressing");
            progress.GetComponent<Slider>().value += 0.01f;
            float value = progress.GetComponent<Slider>().value;

            // The checks run from the highest threshold down, so each value falls into only one
            // band.
            if (value >= 1f)
            {
                frozenSuccess = false;
                StopMachine();
            }
            else if (value >= 0.85f)
            {
                if (!playWarning) {
                    playWarning = true;
                    AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Digital alarm clock warning.mp3"));
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ice craking.mp3"));
                }
                // Over-frozen state: the door sprite changes, the freeze overlay appears, the ice
                // layers are hidden, and success is withdrawn.
                machineDoor.GetComponent<DynamicAsset>().url = "icecream_cut/18/door2.png";
                freeze.SetActive(true);
                waterInMold1.SetActive(false);
                waterInMold2.SetActive(false);
                waterInMold3.SetActive(false);
                waterInMold4.SetActive(false);
                frozenSuccess = false;
            }
            else if (value >= 0.7f)
            {
                // Success window: this band re-enables the button and switches the mold layers to
                // ice sprites with the same suffix mapping.
                UIManager.instance.UnlockScreen();
                statesOk.SetActive(true);
                enableTouch(machineBtn);
                frozenSuccess = true;

		        waterInMold1.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/ice" + bowlIndex + "_1.png";
		        waterInMold2.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/ice" + bowlIndex + "_3.png";
		        waterInMold3.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/ice" + bowlIndex + "_4.png";
		        waterInMold4.GetComponent<DynamicAsset>().url = "UNICORN/4/ice/ice" + bowlIndex + "_2.png";
                if (!playSuccess) {
                    playSuccess = true;
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
                }

            }
        }

        private void StartMachine()
        {
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
            machingWorking = true;
            machineBtn.GetComponent<DynamicAsset>().url = "icecream_cut/18/off.png";
            progress.GetComponent<Slider>().value = 0;
            // The method is named as a string for InvokeRepeating, so renaming Progressing would
            // silently stop it; the slider is zeroed first so each run starts from empty.
            InvokeRepeating("Progressing", 1f, 0.1f);
        }

        private void StopMachine()
        {
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Digital alarm clock warning.mp3"));
            machingWorking = false;
            machineBtn.GetComponent<DynamicAsset>().url = "icecream_cut/18/on1.png";
            // Cancels the repeating call before the door opens, so the slider stops at whatever
            // band it reached and frozenSuccess keeps that result.
            CancelInvoke("Progressing");
            OpenMachineDoor();
        }

        protected virtual void nextButtonClick()
        {
            goStep(6);
        }
    }
}

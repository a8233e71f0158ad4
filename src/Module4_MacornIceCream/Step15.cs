/*
 * Closes the sandwich: the top shell slides over the filled bottom shell, and one downward drag
 * places it. Start sets the shell and filling images from the parent's colour index and mixIndex,
 * then enables the drag. The drop animation shows the next button, which passes mixIndex on to
 * Step16.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Module4_MacornIceCream
{
	public class Step15 : StepBase {
        public GameObject mixInLittleBowl;
        public GameObject littleBowl;
		public GameObject rollTop;
		public GameObject rollBottom;

        public int mixIndex;

		int mixColorIndex = 5;

		// Use this for initialization
		void Start ()
		{
			base.Start();

            int _mixColorIndex = GetComponentInParent<MacaronIceCreamSandwich>().mixColorIndex;
            if (_mixColorIndex > 0) { mixColorIndex = _mixColorIndex; }

            // Delayed by 0.1 s. With the default colour 5 this loads roll5_2.png for the bottom
            // shell and roll5_1.png for the top shell.
            ScheduleManager.Schedule(()=>{
                littleBowl.transform.Find("Bottom").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step6/roll" + mixColorIndex + "_2.png";
                littleBowl.transform.Find("Up").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step6/roll" + mixColorIndex + "_1.png";
            }, .1f);

            UIManager.instance.LockScreen(1);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"), 1, 0);

            InitMix();

            // The top shell lines up horizontally with the bottom shell before dragging is
            // allowed, and the hint finger points 2 units down.
            rollTop.transform.DOMoveX(rollBottom.transform.position.x, 1).OnComplete(()=>{
                enableDrag(rollTop);
                FingerScript.doMoveFinger(finger.transform, rollTop.transform.position, rollTop.transform.position + new Vector3(0, -2f, 0), 1.4f);
            });
            rollTop.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            _nextButtonClick += nextButtonClick;
		}

        public void InitMix()
        {
            if (mixIndex > 0)
            {
                littleBowl.transform.Find("Filling").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step6/filling/" + mixIndex + ".png";
            }
        }

		void OnDragEndAction(SpriteDrag spriteDrag)
		{
			FingerScript.HideFinger(finger);

			Debug.Log("OnDragEndAction: "+spriteDrag.gameObject.name);
			switch (spriteDrag.gameObject.name)
			{
				// Only a drop on an object named Up triggers the close, and its drag component is
				// then turned off.
				case "Up":
					rollAction();
					spriteDrag.enabled = false;
					break;
				default:
					break;
			}
		}

		void rollAction()
		{
            // Sets the top shell's height to the filling's y plus 0.64 (1 - 0.36). For example, a
            // filling at y = -1 gives -0.36, at x = 0.
            rollTop.transform.DOMove(new Vector3(0, mixInLittleBowl.transform.position.y + 1f - .36f, 0f), 1).OnComplete(()=>{
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"), 1, 0);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"), 1, 0);
                showNextButton();
            });
		}

		protected virtual void nextButtonClick()
        {
            GameObject step16Go = goStep("16").gameObject;
            Step16 step16 = step16Go.GetComponent<Step16>();
            // Passes the one-based filling number set earlier by Step14.
            step16.mixIndex = this.mixIndex;
        }
	}
}

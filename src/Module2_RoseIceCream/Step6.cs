/*
 * Drives the batter-pouring step. On Start the bowl and spoon slide in over 2 s, and then the
 * spoon becomes draggable. When a drag on the spoon ends, the spoon moves above the first machine
 * slot that is still empty, the batter drops into that slot, and the spoon returns. After the
 * first pour the spoon can be dragged again; after the second, the tools slide away and the
 * machine closes. Clicking the start button blinks the light and, after 10 s, opens the machine
 * and shows the next button, which goes to step 7.
 */
using UnityEngine;
using DG.Tweening;

namespace Module2_RoseIceCream
{
    public class Step6 : StepBase
    {
        public GameObject bowl;
        public GameObject spoon;
        public GameObject batterInSpoon;
        public GameObject batterInMachine1;
        public GameObject batterInMachine2;
        public GameObject machineClose;
        public GameObject machineOpen;
        public GameObject machineBtn;
        public GameObject machineLight;

        /// <summary>
        /// Both positions are captured only when the slide-in finishes, so they hold the on-screen
        /// resting spots. Both pour branches use them to return the spoon and reset the batter.
        /// </summary>
        private Vector3 batterInSpoonOriPos = Vector3.zero;
        private Vector3 spoonOriPos = Vector3.zero;

        // Use this for initialization
        void Start()
        {
            // Input stays locked for 2 s, the same length as the slide-in tweens.
            UIManager.instance.LockScreen(2.0f);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            // DOBlendableMoveBy applies a relative offset, so each object moves 4 units left from
            // wherever it starts.
            bowl.transform.DOBlendableMoveBy(new Vector3(-4.0f, 0.0f, 0.0f), 2.0f);
            spoon.transform.DOBlendableMoveBy(new Vector3(-4.0f, 0.0f, 0.0f), 2.0f)
                .OnComplete(() =>
                {
                    batterInSpoonOriPos = batterInSpoon.transform.localPosition;
                    spoonOriPos = spoon.transform.position;

                    enableDrag(spoon);
                    Debug.Log("batterInSpoonOriPos: " + batterInSpoonOriPos);
                    Debug.Log("spoonOriPos: " + spoonOriPos);
                }
            );
            // The handler is attached at once, but dragging is only enabled in the slide-in's
            // completion callback.
            spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

            _nextButtonClick += nextButtonClick;
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Handles clicks by GameObject name. Only "MachineStartBtn" has an effect.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            Debug.Log("go.name: " + go.name);
            switch (go.name)
            {
                case "MachineStartBtn":
                    {
                        startMachine();
                        break;
                    }
            }

        }

        /// <summary>
        /// Only an object named "Spoon" starts a pour. Its SpriteDrag is turned off so the spoon
        /// cannot be grabbed mid-pour; the first pour's final callback turns it back on.
        /// </summary>
        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon":
                    {
                        spoonAction();
                        spriteDrag.enabled = false;
                        break;
                    }
            }
        }

        void spoonAction()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"));
            batterInSpoon.SetActive(true);
            spoon.GetComponent<DynamicAsset>().url = "icecream_cut/6/spoon.png";
            var s = DOTween.Sequence();
            float x = 0.0f;
            float y = 0.0f;
            // Picks the first slot whose batter object is still inactive: slot 1 on the first
            // pour, slot 2 on the second.
            if (!batterInMachine1.active)
            {
                x = batterInMachine1.transform.position.x;
                y = batterInMachine1.transform.position.y;
            }
            else if (!batterInMachine2.active)
            {
                x = batterInMachine2.transform.position.x;
                y = batterInMachine2.transform.position.y;
            }
            // The spoon stops 3 units above the slot. A slot at (2, -1) gives the target (2, 2,
            // 0); the batter drop starts when the 2 s move ends.
            s.Append(spoon.transform.DOMove(new Vector3(x, (y + 3.0f), 0.0f), 2.0f));
            s.AppendCallback(() =>
            {
                batterInSpoonAction(spoon);
            });
        }

        /// <summary>
        /// Repeats the slot test from spoonAction. Slots are only activated later, inside this
        /// method's callbacks, so the test picks the same slot the spoon moved to.
        /// </summary>
        void batterInSpoonAction(GameObject pSpoon)
        {
            if (!batterInMachine1.active)
            {
                // The batter falls straight down in world Y to the slot's height and keeps its
                // current X.
                batterInSpoon.transform.DOMove(new Vector3(batterInSpoon.transform.position.x, batterInMachine1.transform.position.y, 0.0f), 1.0f)
                .OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                    batterInMachine1.SetActive(true);
                    batterInSpoon.SetActive(false);
                    // The batter is put back at its local spot inside the spoon so the next scoop
                    // shows it in the right place.
                    batterInSpoon.transform.localPosition = batterInSpoonOriPos;
                    spoon.transform.DOMove(spoonOriPos, 1.0f)
                        .OnComplete(() =>
                        {
                            // Dragging is re-enabled only here, after the first pour, which allows
                            // the second scoop.
                            spoon.GetComponent<SpriteDrag>().enabled = true;
                            spoon.GetComponent<DynamicAsset>().url = "icecream_cut/6/spoon0.png";
                        }
                    );
                }
                );
            }
            else if (!batterInMachine2.active)
            {
                batterInSpoon.transform.DOMove(new Vector3(batterInSpoon.transform.position.x, batterInMachine2.transform.position.y, 0.0f), 1.0f)
                .OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                    batterInMachine2.SetActive(true);
                    batterInSpoon.SetActive(false);
                    batterInSpoon.transform.localPosition = batterInSpoonOriPos;
                    spoon.transform.DOMove(spoonOriPos, 1.0f)
                        .OnComplete(() =>
                        {
                            spoon.GetComponent<DynamicAsset>().url = "icecream_cut/6/spoon0.png";
                            // After the second pour, bowl and spoon move 4 units right, undoing
                            // the slide-in. The machine then shows as closed, and the spoon's drag
                            // stays off.
                            bowl.transform.DOBlendableMoveBy(new Vector3(4.0f, 0.0f, 0.0f), 2.0f);
                            spoon.transform.DOBlendableMoveBy(new Vector3(4.0f, 0.0f, 0.0f), 2.0f);

                            machineClose.SetActive(true);
                            machineOpen.SetActive(false);
                            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open Close Door.mp3"));

                            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
                        }
                    );
                }
                );
            }
        }

        /// <summary>
        /// Each light loop fades out over 1 s and back in over 1 s. Five loops take 10 s, which
        /// matches the 10 s wait in seq2 before the light switches to its ready image.
        /// </summary>
        void startMachine()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Your ice cream cone will be ready soon.mp3"), 1.0f, 1.0f);
            machineLight.SetActive(true);

            machineLight.GetComponent<DynamicAsset>().url = "icecream_cut/6/light3.png";

            var s = DOTween.Sequence();
            s.Append(machineLight.GetComponent<SpriteRenderer>().DOFade(0.0f, 1.0f));
            s.Append(machineLight.GetComponent<SpriteRenderer>().DOFade(1.0f, 1.0f));
            s.SetLoops(5);

            var seq2 = DOTween.Sequence();
            seq2.AppendInterval(10.0f);
            seq2.AppendCallback(() =>
            {
                machineLight.GetComponent<DynamicAsset>().url = "icecream_cut/6/light2.png";

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Yummy.mp3"));
            });
            // The door opens and the next button appears 1 s after the ding.
            seq2.AppendInterval(1.0f);
            seq2.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open Close Door.mp3"));
                machineClose.SetActive(false);
                machineOpen.SetActive(true);
                showNextButton();
            });
        }

        /// <summary>
        /// Declared virtual so a subclass can send the next button to a different step.
        /// </summary>
        protected virtual void nextButtonClick()
        {
            goStep(7);
        }
    }
}

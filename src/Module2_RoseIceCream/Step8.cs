/*
 * Fills a cone with ten scoops. Start records the spoon's resting position, points the finger at
 * the list after 2 s, and attaches lock and click handlers to every child of itemsParent. Each
 * selection moves the spoon to the chosen item and loads a scoop sprite for that flavour. The
 * spoon then travels to the next scoop slot in the cone while the slot's hint line blinks, and the
 * scoop appears with a sprite picked by flavour and slot number. After the tenth scoop, particles
 * play and picking stops. The next button captures base and decoration into the eat step's
 * displays before going to "Eat".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Module2_RoseIceCream
{
    public class Step8 : StepBase
    {
        public GameObject spoon;
        public GameObject icecreamInSpoon;
        public GameObject icecreamInCone;
        public GameObject iceCreamList;

        public GameObject itemsParent;

        public ScreenCaptureRect decorationCapture;

        [Space]
        public SpriteRenderer nextStepBaseDisplay;
        public SpriteRenderer nextStepDecorationDisplay;

        [Space]
        public RenderTexturePainter eatStepBasePainter;
        public RenderTexturePainter eatStepDecorationPainter;

        [Space]
        public Transform foodBase;
        public Transform decorationBase;

        /// <summary>
        /// Set in Start; the spoon returns here after every scoop.
        /// </summary>
        Vector3 spoonOriPos;

        /// <summary>
        /// Holds only the most recent blink sequence, and hideHintLine kills whatever sequence it
        /// holds at that moment.
        /// </summary>
        private Sequence seqLine;

        /// <summary>
        /// Counts scoops started. It serves as the 1-based slot in "IceCream" + number and in the
        /// scoop sprite path.
        /// </summary>
        private int number = 0;

        private string[] iceCreamInConeNames = new string[] { "1", "2", "3", "4", "firstlove", "galaxy", "kittydarling", "milkyway", "sweetdream", "unicorn" };
        /// <summary>
        /// Indexed with the item number minus one, so the item named "1" uses "spoon2_1".
        /// </summary>
        private string[] iceCreamInSpoonNames = new string[] { "spoon2_1", "spoon2_2", "spoon2_3", "spoon2_4", "spoon2_5", "spoon2_6", "spoon2_7", "spoon2_8" };

        // Use this for initialization
        void Start()
        {
            base.Start();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3"));

            spoonOriPos = spoon.transform.position;

            // move finger to pointing the wanted target
            ScheduleManager.Schedule(() =>
            {
                FingerScript.doUpdownFinger(finger.transform, iceCreamList.transform.position + new Vector3(2.0f, 0.0f, 0.0f));
            }, 2f);

            _nextButtonClick += nextButtonClick;
            initLock(itemsParent.gameObject, ItemType.eRoseFoodIcecream);
        }

        /// <summary>
        /// Every child name must parse as an integer, because int.Parse throws otherwise. The lock
        /// index is the name plus one, so "0" locks as index 1.
        /// </summary>
        private void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform child in itemParent.transform)
            {
                GameObject item = child.gameObject;
                lockItem(item, type, int.Parse(item.name)+1);
            }
        }

        private void lockItem(GameObject go, ItemType type, int idx)
        {
            ButtonClickHandle clickHandle = go.transform.GetComponent<ButtonClickHandle>();
            if (clickHandle == null)
            {
                clickHandle = go.AddComponent<ButtonClickHandle>();
            }
            // The shop canvas is looked up by path on each call. If no object has that path,
            // GameObject.Find returns null and reading .transform throws.
            Transform parentCanvasRoot = GameObject.Find("Canvas/ShopCanvas").transform;
            clickHandle.popCanvas = parentCanvasRoot.transform;
            clickHandle.onClick = OnIcecreamSelect;
            clickHandle.InitLock(type, idx);
        }

        // Update is called once per frame
        void Update()
        {

        }

        void showHintLine(SpriteRenderer line)
        {
            line.enabled = true;
            seqLine = DOTween.Sequence();
            seqLine.Append(line.DOFade(0.0f, 0.5f));
            seqLine.Append(line.DOFade(1.0f, 0.5f));
            // One hundred loops of 1 s each, so the line blinks for up to 100 s unless it is
            // killed first.
            seqLine.SetLoops(100);
        }

        void hideHintLine(SpriteRenderer line)
        {
            seqLine.Kill();
            line.enabled = false;
        }

        public void OnIcecreamSelect(GameObject go)
        {
            FingerScript.HideFinger(finger);

            // The item's name is the flavour number. It feeds both the spoon sprite and the cone
            // sprite paths.
            int index = int.Parse(go.name);

            // The screen stays locked until the scoop lands; UnlockScreen is called in the final
            // callback.
            UIManager.instance.LockScreen();
            var seq = DOTween.Sequence();
            Vector3 goPos = go.transform.position;

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            seq.Append(spoon.transform.DOMove(goPos + new Vector3(1.6f, 1.05f, 0.0f), 1.0f));
            seq.Append(spoon.transform.DORotate(new Vector3(0.0f, 0.0f, 30.0f), 0.5f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"));
                icecreamInSpoon.SetActive(true);
                icecreamInSpoon.GetComponent<DynamicAsset>().url = "rose_ice_cream/step2/3/spoon/" + iceCreamInSpoonNames[index - 1] + ".png";
            });

            seq.Append(spoon.transform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), 0.5f));

            // The counter is incremented when the item is picked, not when the scoop lands, so the
            // first pick targets "IceCream1".
            var icecream = icecreamInCone.transform.Find("IceCream" + (number += 1)).gameObject;
            // show hint line
            var line = icecream.transform.Find("Line").GetComponent<SpriteRenderer>();
            showHintLine(line);
            // The spoon draws two orders below the target scoop and its contents one order below,
            // so both appear behind the scoop they are filling.
            spoon.GetComponent<SpriteRenderer>().sortingOrder = icecream.GetComponent<SpriteRenderer>().sortingOrder - 2;
            icecreamInSpoon.GetComponent<SpriteRenderer>().sortingOrder = icecream.GetComponent<SpriteRenderer>().sortingOrder - 1;

            seq.Append(spoon.transform.DOMove(icecream.transform.position, 1.0f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Liquid hit.mp3"));
                string[] voice = new string[]{
                "Wow you are very talented.mp3",
                "Great.mp3",
                "Nice.mp3",
                "Kids Laughing 2.mp3",
                "Kids Laughing3.mp3",
                "Fabulous.mp3",
                "Good.mp3"
            };
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voice));

                icecream.SetActive(true);
                icecream.GetComponent<SpriteRenderer>().enabled = true;
                hideHintLine(line);
                // For example, flavour 3 placed in slot 2 loads
                // "rose_ice_cream/step2/3/rose3/2.png".
                icecream.GetComponent<DynamicAsset>().url = "rose_ice_cream/step2/3/rose" + index + "/" + number + ".png";
                icecreamInSpoon.SetActive(false);
                spoon.transform.DOMove(spoonOriPos, 1.0f);
                UIManager.instance.UnlockScreen();
                // From the tenth scoop on, disabling the child Canvas's GraphicRaycaster stops
                // further picks.
                if (number >= 10)
                {
                    transform.Find("Dec").GetComponent<Particle2DSystem>().Play();
                    transform.Find("Canvas").GetComponent<GraphicRaycaster>().enabled = false;
                    showNextButton();
                }
            });
        }

        /// <summary>
        /// One ScreenCaptureRect is used for two captures. Its targets are cleared before each
        /// capture so the base image and the decoration image each contain only their own
        /// transform; they are cleared again at the end.
        /// </summary>
        void nextButtonClick()
        {
            // store the result image
            decorationCapture.ClearAllCaptureTarget();
            decorationCapture.AddCaptureTarget(foodBase);
            decorationCapture.outPutSprite = nextStepBaseDisplay;
            decorationCapture.outPutPainter = eatStepBasePainter;
            decorationCapture.Capture();
            decorationCapture.ClearAllCaptureTarget();
            decorationCapture.AddCaptureTarget(decorationBase);
            decorationCapture.outPutSprite = nextStepDecorationDisplay;
            decorationCapture.outPutPainter = eatStepDecorationPainter;
            decorationCapture.Capture();
            decorationCapture.ClearAllCaptureTarget();

            goStep("Eat");
        }
    }
}

/*
 * Lets the player choose a food colour and pour it into the bowl. Start puts each colour button
 * under itemParent behind a video lock, with clicks routed to OnColorBtnAction. OnColorBtnAction
 * records the colour index, then loads and slides in the matching bottle. OnColorBottleAction then
 * tips the bottle and animates two drops into the bowl's two colour layers, keeping input locked
 * until the bottle has left. Leaving the step stores the chosen index on the parent, so Step6 can
 * use it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Module4_MacornIceCream
{
    public class Step5 : StepBase
    {

        public GameObject bowl;
        public GameObject colorBottle;
        public GameObject colorInBottle;
        public GameObject itemParent;

        /// <summary>
        /// Index chosen from the colour buttons. It stays 0 until a button is clicked and is handed
        /// to the parent sandwich when leaving the step.
        /// </summary>
        private int colorIndex = 0;

        /// <summary>
        /// Start point of the falling drop, saved so the reused drop object can be put back after
        /// each pour.
        /// </summary>
        private Vector3 colorInBottleOriPos = Vector3.zero;

        public Step5()
        {

        }

        // Use this for initialization
        void Start()
        {
            base.Start();

            _nextButtonClick += OnNextButtonClick;

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Selection bar move in.mp3"));

            initLock(itemParent, ItemType.eMacaronFoodColor);
        }

        /// <summary>
        /// Each child's name must parse as an integer, or int.Parse throws. Child "0" is locked as
        /// item 1, so lock indices are the names shifted up by one.
        /// </summary>
        void initLock(GameObject itemParent, ItemType type)
        {
            foreach (Transform t in itemParent.transform)
            {
                GameObject itemGo = t.gameObject;
                lockItem(itemGo, type, int.Parse(itemGo.name) + 1);
            }
        }

        /// <summary>
        /// Reuses or adds a ButtonClickHandle, points it at the shop canvas found by path, and
        /// routes its clicks to OnColorBtnAction. Only then does it set up the video lock for the
        /// item.
        /// </summary>
        void lockItem(GameObject go, ItemType type, int idx)
        {
            ButtonClickHandle buttonClickHandle = go.transform.GetComponent<ButtonClickHandle>();
            if (buttonClickHandle == null)
            {
                buttonClickHandle = go.AddComponent<ButtonClickHandle>();
            }

            Transform popCav = GameObject.Find("Canvas/ShopCanvas").transform;
            buttonClickHandle.popCanvas = popCav.transform;
            buttonClickHandle.onClick = OnColorBtnAction;

            buttonClickHandle.InitLock(type, idx, true, LockType.eVideoLock);
        }
        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// The button name serves as both the colour index and the bottle sprite number: button "2"
        /// loads bottle2.png. The bottle is placed at the world point under the button and slides
        /// to (1, 1.5, 0). Input stays locked until that slide ends; then the finger bobs on the
        /// bottle to prompt a tap.
        /// </summary>
        public void OnColorBtnAction(GameObject colorBtnObj)
        {
            UIManager.instance.LockScreen(-1.0f);

            int btnIdx = int.Parse(colorBtnObj.name);

            colorIndex = btnIdx;
            Debug.Log("color index: " + btnIdx);
            colorBottle.SetActive(true);
            colorBottle.transform.position = Camera.main.ScreenToWorldPoint(colorBtnObj.transform.position);
            colorBottle.GetComponent<DynamicAsset>().url = "macorn_ice_cream/step2/3color/bottle1/bottle" + btnIdx + ".png";
            colorBottle.GetComponent<DynamicAsset>().LoadSprite();

            colorBottle.transform.DOMove(new Vector3(1.0f, 1.5f, 0.0f), 1.0f).OnComplete(() =>
            {
                UIManager.instance.UnlockScreen();
                FingerScript.doUpdownFinger(finger.transform,
                    colorBottle.transform.TransformPoint(Vector3.zero));
            });

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
        }

        /// <summary>
        /// Input is locked and the bottle's touch disabled for the whole pour. Both are restored
        /// only at the very end, after the bottle has left, so another colour can then be poured.
        /// </summary>
        public void OnColorBottleAction()
        {
            Debug.Log("OnColorBottleAction");
            disableTouch(colorBottle);
            FingerScript.HideFinger(finger);
            UIManager.instance.LockScreen(-1.0f);

            colorBottle.transform.DORotate(new Vector3(0.0f, 0.0f, 60.0f), 0.5f).OnStart(() =>
            {
                GameObject bottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                bottleCap.transform.DOMoveY(10.0f, 0.5f);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bottle open.mp3"));
            }).OnComplete(() =>
            {
                // The url is set before cloning so the copy made by Instantiate carries the same
                // colour; colorIndex 3 gives coloring/3.png.
                colorInBottle.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/coloring/" + colorIndex + ".png";
                GameObject colorInBottle2 = GameObject.Instantiate(colorInBottle);
                colorInBottleOriPos = colorInBottle.transform.position;
                Sequence s = DOTween.Sequence();

                GameObject colorInBowl2 = bowl.transform.Find("ColorInLittleBowl2").gameObject;
                colorInBottle2.transform.position = colorInBottleOriPos;

                // Append returns the sequence, so these OnStart and OnComplete callbacks belong to
                // the whole sequence. The clone appears at its start and is destroyed only once
                // everything has finished, including the inserted drop.
                s.Append(colorInBottle2.transform.DOMove(colorInBowl2.transform.position, 1.5f)).OnStart(() =>
                {
                    colorInBottle2.SetActive(true);
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Water drop.mp3"));
                }).OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sweet.mp3"));
                    colorInBottle2.SetActive(false);
                    Destroy(colorInBottle2);
                    colorInBowl2.SetActive(true);
                    colorInBowl2.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/coloring_bowl/" + colorIndex + ".png";
                    colorInBowl2.GetComponent<DynamicAsset>().LoadSprite();
                });

                GameObject colorInBowl = bowl.transform.Find("ColorInLittleBowl").gameObject;
                // A second drop starts 0.3 s later and lands at 1.8 s, the same moment the
                // sequence ends. The original drop object is hidden and moved back rather than
                // destroyed, so the next pour can use it again.
                s.Insert(0.3f, (colorInBottle.transform.DOMove(colorInBowl.transform.position, 1.5f)).OnStart(() =>
                {
                    colorInBottle.SetActive(true);
                }).OnComplete(() =>
                {
                    colorInBottle.SetActive(false);
                    colorInBowl.SetActive(true);
                    colorInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/coloring_bowl/" + colorIndex + ".png";
                    colorInBowl.GetComponent<DynamicAsset>().LoadSprite();
                    colorInBottle.transform.position = colorInBottleOriPos;
                    colorBottle.transform.rotation = Quaternion.Euler(Vector3.zero);

                    colorBottle.transform.DOMoveX(exitPositionX, exitTime).OnComplete(() =>
                    {
                        // The cap flew up to y = 10 when the bottle opened. Resetting its local
                        // position readies the bottle for another colour.
                        GameObject bottleCap = colorBottle.transform.Find("BottleCap").gameObject;
                        bottleCap.transform.localPosition = Vector3.zero;
                        showNextButton();
                        UIManager.instance.UnlockScreen();
                        enableTouch(colorBottle);
                    });
                }));
            });
        }

        /// <summary>
        /// Stores the colour on the parent MacaronIceCreamSandwich, where Step6 reads it back as
        /// mixColorIndex.
        /// </summary>
        protected virtual void OnNextButtonClick()
        {
            GetComponentInParent<MacaronIceCreamSandwich>().mixColorIndex = colorIndex;
            goStep("6");
        }
    }
}

/*
 * Runs the automatic blender: one press of TurnButton plays a 16-second mix made of four 4-second
 * stages, lighting Star1 to Star4 under Progress, and then shows the next button. On entry it
 * reads the chosen fruit and ice mold from the parent UnicornSundaeIceCream, replaces the
 * placeholder fruits and ices with cup prefabs built from those values, and points the mixture
 * sprite at the fruit's image. mix() starts the stage sequence and all fades together, with
 * durations set so the mixture reaches full opacity as the last star appears. The next button
 * returns to step 2 and tells Step2 the ice cream is done.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace Module1_UnicornIceCream
{
    public class Step9 : StepBase
    {
        public GameObject cup;
        public GameObject spoon2;
        public GameObject mixture;
        public GameObject TurnButton;
        public GameObject fruit;
        public GameObject ice;


        public GameObject fruits;
        public GameObject ices;
        GameObject icesColone;
        GameObject fruitsColone;
        Vector3 cupInSpoon2Pos = new Vector3(-0.14f, -2, 0);
        Vector3 cupInSpoon1Pos = new Vector3(1.36f, -1.32f, 0);
        string fruitName = "lemon";
        int iceMoldIndex = 3;

        bool working;

        // Use this for initialization
        void Start()
        {
            base.Start();
        }
        protected override void Comeout()
        {
            base.Comeout();

            UIManager.instance.LockScreen(2);//需要延时2秒才能点击屏幕，某些动画需要延迟

            if (GetComponentInParent<UnicornSundaeIceCream>().iceMoldIndex > 0)
                iceMoldIndex = GetComponentInParent<UnicornSundaeIceCream>().iceMoldIndex;
            if (GetComponentInParent<UnicornSundaeIceCream>().fruitName.Length > 0)
                fruitName = GetComponentInParent<UnicornSundaeIceCream>().fruitName;
            // Uses the same defaults and override rule as the bowl step, but loads from the Step9
            // folder; each placeholder is hidden once its clone takes its place.
            fruitsColone = Instantiate(Resources.Load<GameObject>("Prefabs/Module1_UnicornIceCream/Step9/" + fruitName + "InCup"));
            fruitsColone.transform.position = fruits.transform.position;
            fruitsColone.transform.parent = fruits.transform.parent;
            fruits.SetActive(false);

            icesColone = Instantiate(Resources.Load<GameObject>("Prefabs/Module1_UnicornIceCream/Step9/IceInCup" + iceMoldIndex));
            icesColone.transform.position = ices.transform.position;
            icesColone.transform.parent = ices.transform.parent;
            ices.SetActive(false);

            // For fruitName "lemon", this gives "UNICORN/2/mix/lemon.png".
            mixture.GetComponent<DynamicAsset>().url = "UNICORN/2/mix/" + fruitName + ".png";

            // 按钮可点击
            enableTouch(TurnButton);

            Vector3 pos = TurnButton.transform.TransformPoint(Vector3.zero);
            // The button position is taken now; the finger hint starts one second later.
            ScheduleManager.Schedule(() =>
            {
                FingerScript.doUpdownFinger(finger.transform, pos);
            }, 1f);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("swirlSlushy.mp3"));

            _nextButtonClick += nextButtonClick;//按钮被注册了监听方法
        }


        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
            // Alpha is set to 0 so the 16-second fade in mix() starts from invisible.
            mixture.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        }

        // Update is called once per frame
        void Update()
        {

        }


        public void OnClickSingle(GameObject go)
        {
            switch (go.name)
            {
                case "TurnButton":
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Press keyboard.mp3"));
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));
                    turnOnSpoon2();
                    // Touch is disabled right after the press so mix() runs only once per entry.
                    disableTouch(TurnButton);//按钮不可点击
                    FingerScript.HideFinger(finger);

                    break;

                default:
                    break;
            }

        }

        void turnOnSpoon2()
        {
            working = true;
            spoon2.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/off.png";

            mix();
        }
        void turnOffSpoon2()
        {
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Food blender running.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
            working = false;
            spoon2.transform.Find("TurnButton").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step1/on.png";
        }

        /// <summary>
        /// Each call appends a 4-second wait followed by revealing star pStep, so four calls add up
        /// to 16 seconds.
        /// </summary>
        void mix(int pStep,Sequence seq)
        {
            seq.AppendInterval(4f);
            seq.AppendCallback(() =>
            {
                transform.Find("Progress/Star" + pStep).gameObject.SetActive(true);
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
            });
        }
        void mix()
        {
            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Food blender running.mp3"), 1, true);
            Sequence seq = DOTween.Sequence();

            // step++ passes 1, 2, 3 and 4 in order; the voice line falls between star 2 and star
            // 3, at 8 seconds.
            int step = 1;
            mix(step++, seq);
            mix(step++, seq);
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Your slushy will be ready soon.mp3"));

            });
            mix(step++, seq);
            mix(step++, seq);
            // Runs after star 4, at 16 seconds: it stops the blender loop and offers the next
            // button.
            seq.AppendCallback(() =>
            {
                turnOffSpoon2();
                showNextButton();
            });

            mixture.GetComponent<SpriteRenderer>().DOFade(1, 16f);//16= 4*4秒

            // 水果的彩色透明度
            fruit.GetComponent<SpriteRenderer>().DOFade(1, 4).OnComplete(
                () => { fruit.GetComponent<SpriteRenderer>().DOFade(0, 12); });

            //冰块的进度
            ice.GetComponent<SpriteRenderer>().DOFade(1, 4).OnComplete(
                () => { ice.GetComponent<SpriteRenderer>().DOFade(0, 12); });

            //水果块的进度
            for (int i = 0; i < fruitsColone.transform.childCount; i++)
            {
                // Children must be named Mix1 to MixN for every index below childCount; otherwise
                // Find returns null and .gameObject throws.
                GameObject mix = fruitsColone.transform.Find("Mix" + (i + 1)).gameObject;
                mix.GetComponent<SpriteRenderer>().DOFade(0, 4);
            }
            //冰块块的进度
            for (int i = 0; i < icesColone.transform.childCount; i++)
            {
                GameObject mix = icesColone.transform.Find("Mix" + (i + 1)).gameObject;
     
                mix.GetComponent<SpriteRenderer>().DOFade(0, 4);
            }
        }


        void nextButtonClick()
        {
            goStep(2);
            // goStep runs first, then the Step2 found among the parent's children is notified.
            transform.parent.GetComponentInChildren<Step2>().OnIceCreamMakeDone();
        }
    }
}

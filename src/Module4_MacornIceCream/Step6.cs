/*
 * Runs the mixing step. Two tools slide in; the mixer may sit behind a video lock, and grabbing
 * either tool sends the other away. Stirring sessions are started and stopped by the public begin
 * and end methods, which run mix every 0.1 s through InvokeRepeating. mix turns total stirring
 * time into phases. These fade out the bowl's layers, swap in mixture images chosen by the colour
 * index taken from the parent, and light four progress stars. The last phase shows the next
 * button, which leads to step 8.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Module4_MacornIceCream
{
    public class Step6 : StepBase
    {

        public GameObject bowl;
        public GameObject spoon1;
        public GameObject spoon2;

        public GameObject mixtureInBowl;

        /// <summary>
        /// Colour chosen in Step5. Start reads it from the parent, and it is used to build the
        /// mixture sprite paths.
        /// </summary>
        public int colorInbowlIndex;
        
        /// <summary>
        /// Set true while a mix session runs and false when it ends.
        /// </summary>
        bool spoonInBowl = false;

        /// <summary>
        /// Seconds of mixing summed over every session. It is never reset, so stopping and
        /// restarting stirring resumes progress where it left off.
        /// </summary>
        private float time = 0;
        /// <summary>
        /// Interval of the repeating mix call, and also the amount each call adds to time.
        /// </summary>
        private float deltaTime = 0.1f;

        /// <summary>
        /// Guard for mix phases 1 to 4, so each phase's one-off work runs once. It reaches 5 when
        /// mixing is complete.
        /// </summary>
        private int nextStep = 1;

        public Step6()
        {

        }

        // Use this for initialization
        void Start()
        {
            base.Start();

            // Input is held for 2 seconds, which covers the 1 second entrance slide of both
            // spoons.
            UIManager.instance.LockScreen(2.0f);

            // Returns true while the mixer is still locked. This decides below whether spoon1
            // starts as a tap target or as draggable.
            bool spoon1Locked = lockItem(spoon1, ItemType.eMacaronFoodMixMachine, -1);

            colorInbowlIndex = GetComponentInParent<MacaronIceCreamSandwich>().mixColorIndex;
            ShowPreData();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Try automatic food mixer to mix your food even quicker.mp3"));

            spoon1.transform.DOBlendableMoveBy(new Vector3(-4.0f, 0.0f, 0.0f), 1.0f).OnComplete(() =>
            {
                // A locked mixer only takes taps, which go to OnClickSingle. Once the rights check
                // passes there, it switches to drag.
                if (spoon1Locked)
                {
                    disableDrag(spoon1);
                    enableTouch(spoon1);
                }
                else
                {
                    enableDrag(spoon1);
                }

                // The hint runs from spoon1 to a point 0.7 right of and 1.0 above the bowl centre.
                FingerScript.doJumpFinger(finger.transform,
                    spoon1.transform.position,
                    new Vector3(bowl.transform.position.x + 0.7f, bowl.transform.position.y + 1.0f, 0.0f), 1.4f);
            });

            spoon2.transform.DOBlendableMoveBy(new Vector3(-4.0f, 0.0f, 0.0f), 1.0f).OnComplete(() =>
            {
                enableDrag(spoon2);
            });

            // Both spoons share the three drag handlers, which tell them apart by GameObject name.
            spoon1.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            spoon1.GetComponent<SpriteDrag>().OnDragAction += OnDragAction;
            spoon1.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;

            spoon2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
            spoon2.GetComponent<SpriteDrag>().OnDragAction += OnDragAction;
            spoon2.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;

            _nextButtonClick += nextButtonClick;
        }

        /// <summary>
        /// Reuses or adds a SpriteTouchClickHandle and links it to the shop canvas and to
        /// OnClickSingle. When InitLock reports the item locked, it shows the lock prefab at the
        /// item's origin and returns true.
        /// </summary>
        bool lockItem(GameObject go, ItemType type, int idx)
        {   
            SpriteTouchClickHandle spriteTouchClickHandle = go.transform.GetComponent<SpriteTouchClickHandle>();
            if (spriteTouchClickHandle == null)
            {
                spriteTouchClickHandle = go.AddComponent<SpriteTouchClickHandle>();
            }

            Transform popCav = GameObject.Find("Canvas/ShopCanvas").transform;
            spriteTouchClickHandle.popCanvas = popCav.transform;
            spriteTouchClickHandle.onClick = OnClickSingle;

            if(spriteTouchClickHandle.InitLock(type, idx, false,LockType.eVideoLock))
            {
                spriteTouchClickHandle.ShowLock("Prefabs/LockGame");
                spriteTouchClickHandle.SetLockPostion(Vector3.zero);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An index of 0 or below leaves the bowl's default sprites. A positive index, such as 2,
        /// points both colour layers at bowl_coloring_mix/1/2.png.
        /// </summary>
        void ShowPreData()
        {
            if (colorInbowlIndex > 0)
            {
                bowl.transform.Find("ColorInLittleBowl").GetComponent<DynamicAsset>().url = "icecream_cut/13-17/bowl_coloring_mix/1/" + colorInbowlIndex + ".png";
                bowl.transform.Find("ColorInLittleBowl2").GetComponent<DynamicAsset>().url = "icecream_cut/13-17/bowl_coloring_mix/1/" + colorInbowlIndex + ".png";
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Starts a session by swapping the spoon sprite and looping the mixing sound. It calls mix
        /// now and every 0.1 s until OnManualSpoonEnd cancels it.
        /// </summary>
        public void OnManualSpoonBegin()
        {
            Debug.Log("OnManualSpoonBegin");
            spoonInBowl = true;

            spoon2.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/spoon1.png";

            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"), 1.0f, true, false);
            InvokeRepeating("mix", 0.0f, deltaTime);
        }

        /// <summary>
        /// Stops the session without touching time, so progress is kept for the next start.
        /// </summary>
        public void OnManualSpoonEnd()
        {
            Debug.Log("OnManualSpoonEnd");

            spoonInBowl = false;

            spoon2.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/spoon-.png";

            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
            CancelInvoke("mix");
        }

        /// <summary>
        /// Starts a session the same way as the manual spoon, but hides spoon1's static sprite and
        /// shows its animated working child instead.
        /// </summary>
        public void OnMachineMixBegin()
        {
            Debug.Log("OnManualSpoonBegin");
            spoonInBowl = true;

            spoon1.GetComponent<SpriteRenderer>().enabled = false;
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(true);
            spoon1.GetComponentInChildren<Animator>().SetTrigger("Spooning1Start");

            AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"), 1.0f, true, false);
            InvokeRepeating("mix", 0.0f, deltaTime);
        }

        /// <summary>
        /// Reverses OnMachineMixBegin: stops the animation, restores the static sprite and halts
        /// the repeating mix.
        /// </summary>
        public void OnMachineMixEnd()
        {   
            Debug.Log("OnManualSpoonEnd");

            spoonInBowl = false;
            
            spoon1.GetComponentInChildren<Animator>().SetTrigger("Spooning1Stop");
            spoon1.GetComponent<SpriteRenderer>().enabled = true;
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(false);

            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
            CancelInvoke("mix");
        }

        /// <summary>
        /// Taps on spoon1 re-check purchase rights. If the rights are now held, the spoon stops
        /// taking taps and becomes draggable. Taps on Spoon2 do nothing.
        /// </summary>
        public void OnClickSingle(GameObject go)
        {
            FingerScript.HideFinger(finger);
            switch (go.name)
            {
                case "Spoon1":
                    if(IapManager.instance.CheckRights(ItemType.eMacaronFoodMixMachine, -1))
                    {
                        disableTouch(spoon1);
                        enableDrag(spoon1);
                    }
                    break;

                case "Spoon2":
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Grabbing one spoon sends the other back 4 units to the right, the distance it came in
        /// by, so only the chosen tool stays on screen.
        /// </summary>
        void OnDragBeginAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great choice.mp3"));

            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":
                    spoon1Action();
                    break;
                case "Spoon2":
                    spoon2Action();
                    break;

                default:
                    break;
            }
        }

        void OnDragAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":
                    break;
                case "Spoon2":
                    break;

                default:
                    break;
            }
        }

        void OnDragEndAction(SpriteDrag spriteDrag)
        {
            FingerScript.HideFinger(finger);
            Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
            switch (spriteDrag.gameObject.name)
            {
                case "Spoon1":
                    break;
                case "Spoon2":
                    break;

                default:
                    break;
            }
        }

        void spoon1Action()
        {
            spoon1.transform.rotation = Quaternion.Euler(Vector3.zero);
            spoon2.transform.DOBlendableMoveBy(new Vector3(4.0f, 0.0f, 0.0f), 1.0f);
        }

        void spoon2Action()
        {
            spoon1.transform.DOBlendableMoveBy(new Vector3(4.0f, 0.0f, 0.0f), 1.0f);
        }

        /// <summary>
        /// Each call adds 0.1 s and picks a phase from whole 3-second blocks of time: 0 to 3 s is
        /// phase 0, 3 to 6 s is phase 1, and phase 4 starts at 12 s. Later times fall to default.
        /// With 0.1 s steps every phase is reached in order, so the nextStep guards never skip one.
        /// </summary>
        void mix()
        {
            time += deltaTime;
            Debug.Log("mix time: " + time);
            switch ((int)(time / 3.0f))
            {
                // Cross-fade: at time 1.5 the bowl children sit at alpha 0.5 and the mixture at
                // 0.5. At 2.9 they are about 0.03 and 0.97.
                case 0:
                    for (int i = 0; i < bowl.transform.childCount; i++)
                    {
                        GameObject go = bowl.transform.GetChild(i).gameObject;
                        if (go.GetComponent<SpriteRenderer>() != null)
                        {
                            go.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f - time / 3.0f);
                        }
                    }

                    mixtureInBowl.SetActive(true);
                    mixtureInBowl.GetComponent<SpriteRenderer>().enabled = true;
                    mixtureInBowl.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/mixture_mix1.png";
                    mixtureInBowl.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, time / 3.0f);

                    break;
                case 1:
                    if (nextStep == 1)
                    {
                        nextStep = 2;

                        // Hides every bowl child's renderer. mixtureInBowl is enabled right after,
                        // so it stays visible even if it is one of those children.
                        for (int i = 0; i < bowl.transform.childCount; i++)
                        {
                            GameObject go = bowl.transform.GetChild(i).gameObject;
                            if (go.GetComponent<SpriteRenderer>() != null)
                            {
                                go.GetComponent<SpriteRenderer>().enabled = false;
                            }
                        }

                        mixtureInBowl.SetActive(true);
                        mixtureInBowl.GetComponent<SpriteRenderer>().enabled = true;
                        mixtureInBowl.GetComponent<DynamicAsset>().url = "macorn_ice_cream/bowl/mixture/mixture" + colorInbowlIndex + "_1.png";

                        // Progress stars are found by path under this step's own transform, and
                        // one is lit per phase.
                        transform.Find("Progress/Star1").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
                    }
                    break;
                case 2:
                    if (nextStep == 2)
                    {
                        nextStep = 3;

                        mixtureInBowl.GetComponent<DynamicAsset>().url = "macorn_ice_cream/bowl/mixture/mixture" + colorInbowlIndex + "_2.png";

                        transform.Find("Progress/Star2").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Keep stirring until its nice and smooth.mp3"));
                    }
                    break;
                case 3:
                    if (nextStep == 3)
                    {
                        nextStep = 4;

                        mixtureInBowl.GetComponent<DynamicAsset>().url = "macorn_ice_cream/bowl/mixture/mixture" + colorInbowlIndex + "_3.png";
                        transform.Find("Progress/Star3").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));
                    }
                    break;
                case 4:
                    // Completion after about 12 s of mixing: shows the last mixture image and the
                    // next button, then stops the loop sound. nextStep becomes 5, so later calls
                    // do nothing, though the repeating call keeps running until an end method
                    // cancels it.
                    if (nextStep == 4)
                    {
                        mixtureInBowl.GetComponent<DynamicAsset>().url = "macorn_ice_cream/bowl/mixture/mixture" + colorInbowlIndex + "_4.png";
                        transform.Find("Progress/Star4").gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Magic effect.mp3"));

                        showNextButton();
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));

                        AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));


                        nextStep = 5;
                    }
                    break;

                default:
                    break;
            }
        }

        void nextButtonClick()
        {
            goStep(8);
        }

        /// <summary>
        /// Runs the mixer animation for a fixed 17 s. After that it stops the animation, restores
        /// the static sprite, slides spoon1 8 units right and stops the mixing sound. mix is called
        /// only once here, adding a single 0.1 s tick.
        /// </summary>
        void spooning1()
        {
            spoon1.GetComponent<SpriteRenderer>().enabled = false;
            spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(true);
            spoon1.GetComponentInChildren<Animator>().SetTrigger("Spooning1Start");

            Sequence s = DOTween.Sequence();

            s.AppendInterval(17.0f);

            s.AppendCallback(() =>
            {
                spoon1.GetComponentInChildren<Animator>().SetTrigger("Spooning1Stop");

                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
                spoon1.GetComponent<SpriteRenderer>().enabled = true;
                spoon1.transform.Find("Spoon1_Working").gameObject.SetActive(false);
                spoon1.transform.DOBlendableMoveBy(new Vector3(8.0f, 0.0f, 0.0f), 1.0f);
            });

            mix();
        }

        /// <summary>
        /// Drives spoon2 with EllipseLinearAction for 17 s. Then it sets the sprite url back to the
        /// one OnManualSpoonEnd uses and slides the spoon off. Like spooning1, it calls mix only
        /// once.
        /// </summary>
        void spooning2()
        {
            spoon2.GetComponent<EllipseLinearAction>().enabled = true;
            Sequence s = DOTween.Sequence();

            s.AppendInterval(17.0f);

            s.AppendCallback(() =>
            {
                spoon2.GetComponent<EllipseLinearAction>().enabled = false;
                spoon2.GetComponent<DynamicAsset>().url = "icecream_cut/4-5/spoon-.png";

                spoon2.transform.DOBlendableMoveBy(new Vector3(8.0f, 0.0f, 0.0f), 1.0f);
                AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Liquid mixing.mp3"));
            });

            mix();
        }


    }
}

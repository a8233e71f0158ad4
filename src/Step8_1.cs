/*
 * Runs the first mixing stage as a chain of drags and taps. Milk goes into the bowl first, then
 * sugar, then two eggs, and the step moves to 8_2 once both eggs are in. Comeout slides the tools
 * in. Each finished action enables dragging for only the next tool and moves the finger hint to
 * it, so the order depends on which SpriteDrag components are enabled. One end-drag handler serves
 * every draggable item and picks its action from the GameObject's name, so those names must match
 * the case labels.
 */
using UnityEngine;
using DG.Tweening;

public class Step8_1 : StepBase
{
    public GameObject bowl;
    public GameObject egg1;
    public GameObject egg2;
    public GameObject sugar;
    public GameObject sugar1;
    public GameObject sugarSpoon;
    public GameObject sugarInSpoon;
    public GameObject sugarInBowl;
    public GameObject eggInBowl;
    public GameObject eggInBowl2;
    public GameObject milkBox;
    public GameObject milkInBox;
    public GameObject milkInBowl;
 

    /// <summary>
    /// Counts DropMilk calls so far. It drives the w component of the milk material's _Rect vector
    /// and stops the repeat at maxTimes.
    /// </summary>
    private int times = 0;
    private const int maxTimes = 30;
    /// <summary>
    /// Counts the eggs cracked into the bowl; the step advances once this reaches 2.
    /// </summary>
    private int eggSplitCount ;


    private void Start()
    {
        base.Start();

        // The egg and milk drags share one end handler; only the spoon needs the begin-drag hook,
        // which shows sugar on it.
        sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        egg1.GetComponent<SpriteDrag>().OnEndDragAction+=OnDragEndAction;
        egg2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

        milkBox.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
    }


    /// <summary>
    /// Locks input for 2 seconds while every tool slides 3 units left over 1 second. Only the milk
    /// box becomes draggable, once its slide ends, and the hint points from it to 2 units above the
    /// bowl.
    /// </summary>
    protected override void Comeout()
    {
        UIManager.instance.LockScreen(2.0f);

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));

        egg1.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1.0f);
        egg2.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1.0f);
        sugar.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1.0f);
        sugar1.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1.0f);
        sugarSpoon.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1.0f);
        milkBox.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1.0f).OnComplete(()=>
        {
            enableDrag(milkBox);

            FingerScript.doJumpFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero),
             bowl.transform.position + new Vector3(0, 2, 0));
        });

    }

    /// <summary>
    /// Disables all tools and rewinds the milk counter. With times = 0 the vector's w is -1.055,
    /// the same starting point DropMilk climbs from.
    /// </summary>
    protected override void ResetOriData(GameObject go)
    {
        base.ResetOriData(go);

        disableDrag(egg1);
        disableDrag(egg2);

        disableDrag(milkBox);
        disableTouch(milkBox);
        disableDrag(sugarSpoon);

        eggSplitCount = 0;
        times = 0;

        Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.07033333f * times);
        Debug.Log("vec4.w: " + vec4.w);
        milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vec4);
    }


    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// Handles a tap on the milk box, which milkBoxAction makes touchable only after moving it
    /// beside the bowl. Touch is turned off at once so a second tap cannot start another pour.
    /// </summary>
    public void OnClickSingle(GameObject go)
    {
        switch (go.name)
        {
            case "MilkBox":
                pouringMilk();
                disableTouch(go);
                FingerScript.HideFinger(finger);
                break;
        }
    }
    #region  handler drag  action
    private void OnDragBeginAction(SpriteDrag spriteDrag)
    {
        Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
        switch (spriteDrag.gameObject.name)
        {
            case "SugarSpoon":
                sugarInSpoon.SetActive(true);
                break;
        }

    }
    /// <summary>
    /// Each case starts the item's animation and disables its drag. For an egg both eggs are
    /// disabled, and eggSplit later re-enables the other one.
    /// </summary>
    private void OnDragEndAction(SpriteDrag spriteDrag)
    {
        Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
      
        switch (spriteDrag.gameObject.name)
        {
            case "MilkBox":
                milkBoxAction();
                disableDrag(spriteDrag.gameObject);

                FingerScript.HideFinger(finger);
                break;
            case "SugarSpoon":
                sugarSpoonAction();
                disableDrag(spriteDrag.gameObject);

                FingerScript.HideFinger(finger);
                break;
            case "Egg1":
                eggAction(egg1);
                disableDrag(egg1);
                disableDrag(egg2);

                FingerScript.HideFinger(finger);
                break;
            case "Egg2":
                eggAction(egg2);
                disableDrag(egg1);
                disableDrag(egg2);

                FingerScript.HideFinger(finger);
                break;
        }

    }
    #endregion

    /// <summary>
    /// Moves the box to 1 unit right of and 1.5 above the bowl's milk sprite, then waits for a tap
    /// instead of pouring.
    /// </summary>
    private void milkBoxAction()
    {

        milkBox.transform.DOMove(new Vector3(milkInBowl.transform.position.x+1, milkInBowl.transform.position.y + 1.5f, 0),1).OnComplete(()=>
        {
            enableTouch(milkBox);
            FingerScript.doUpdownFinger(finger.transform, milkBox.transform.TransformPoint(Vector3.zero));
        });
    }

    /// <summary>
    /// Runs about 30 times a second via InvokeRepeating. Each call raises w by 0.07033333, so after
    /// maxTimes = 30 calls w goes from -1.055 to -1.055 + 2.11 = 1.055, in roughly one second.
    /// </summary>
    private void DropMilk()
    {
        times++;
        Vector4 vec4 = new Vector4(-1.82f, -1.055f, 3.64f, -1.055f + 0.07033333f*times);
        Debug.Log("vec4.w: " + vec4.w);
        milkInBowl.GetComponent<SpriteRenderer>().materials[0].SetVector("_Rect", vec4);
      
        if (times >= maxTimes)
        {
            CancelInvoke("DropMilk");
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Great.mp3"));
        }
            
    }


    /// <summary>
    /// Tilts the box 60 degrees in 0.5 s and starts the milk ticks. After a 1 s interval, about the
    /// time the 30 ticks take, it sets the box upright, sends it off-screen and hands over to the
    /// sugar spoon.
    /// </summary>
    private void pouringMilk()
    {

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring juice.mp3"));

        Sequence seq = DOTween.Sequence ();
        seq.Append (milkBox.transform.DORotate (new Vector3 (0, 0, 60), 0.5f));
        seq.AppendCallback (() => {
            milkInBox.SetActive (true);

            InvokeRepeating("DropMilk", 0, 0.033333335f);

        });
        seq.AppendInterval (1f);
        seq.AppendCallback (() => {
            milkBox.transform.DORotate (new Vector3 (0, 0, 0), 0);
            milkBox.transform.DOMoveX (exitPositionX, exitTime);
            milkInBox.SetActive (false);
            milkInBowl.SetActive (true);

            enableDrag(sugarSpoon);

            FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero),
            bowl.transform.position + new Vector3(0, 2, 0));
        });
    }
    /// <summary>
    /// Carries the spoon to 3 units above the bowl's sugar, offset right by half the spoon's
    /// BoxCollider2D width minus 0.3, then pours.
    /// </summary>
    private void sugarSpoonAction()
    {
        sugarInSpoon.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x +
            sugarSpoon.GetComponent<BoxCollider2D>().size.x/2-0.3f , sugarInBowl.transform.position.y + 3f, 0), 1f));
        seq.AppendCallback(() =>
        {
            sugarInSpoonAction(sugarSpoon);

        });
    }
    /// <summary>
    /// Drops the spoon's sugar linearly to 0.5 above the bowl sugar in 0.5 s. When that finishes,
    /// the spoon is hidden, sugar1 slides 3 units right to undo its Comeout slide, the bowl sugar
    /// replaces the falling sugar, and both eggs become draggable.
    /// </summary>
    private void sugarInSpoonAction(GameObject pSugarSpoon)
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour Cereal.mp3"));

        sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, 
            sugarInBowl.transform.position.y + 0.5f, 0), 0.5f).SetEase(Ease.Linear).OnComplete(()=>
        {
            sugarSpoon.SetActive(false);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
            sugar1.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 1f);

            sugarInSpoon.SetActive(false);
            sugarInBowl.SetActive(true);

            enableDrag(egg1);
            enableDrag(egg2);

            FingerScript.doJumpFinger(finger.transform, egg1.transform.TransformPoint(Vector3.zero),
            bowl.transform.position + new Vector3(0, 2, 0));
        });
    }


    #region egg
    /// <summary>
    /// Moves the egg to 2 right of and 1 above the bowl, shakes it, then centres it 2 above the
    /// bowl before splitting. The hit sound plays while the sequence is built, so it starts with
    /// the first move.
    /// </summary>
    private void eggAction(GameObject egg)
    {
        Debug.Log("eggAction: " + egg.name);

        Sequence seq = DOTween.Sequence();
        seq.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x + 2, bowl.transform.position.y + 1, 0), 1f));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit glass.mp3"),1, 1.5f);
        seq.Append(egg.transform.DOShakePosition(0.5f, 1f, 1, 1, false, false));
        seq.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x, bowl.transform.position.y + 2, 0), 1f));
        seq.AppendCallback(() =>
        {
            eggSplit(egg);
        });
    }
    /// <summary>
    /// Swaps the egg's image through three frames 0.5 s apart and shows the matching egg-in-bowl
    /// sprite with the third frame. Then it slides the shell 10 units right.
    /// </summary>
    private void eggSplit(GameObject egg)
    {

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Egg break.mp3"));

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(()=>
        {
            egg.GetComponent<DynamicAsset>().url = "icecream_cut/1/egg1.png";
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            egg.GetComponent<DynamicAsset>().url = "icecream_cut/1/egg2.png";
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(()=>
        {
            if (egg == egg1)
            {
                eggInBowl.SetActive(true);
            }
            else if (egg == egg2)
            {
                eggInBowl2.SetActive(true);
            }

             egg.GetComponent<DynamicAsset>().url = "icecream_cut/1/egg3.png";
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(()=>
        {
            egg.transform.DOBlendableMoveBy(new Vector3(10 , 0, 0), 1).OnComplete(()=>
            {
                // eggSplitCount is incremented synchronously below, before this 1 s move
                // completes, so after the second egg the check here already sees 2.
                if (eggSplitCount >= 2)
                {
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"));
                    goStep("8_2");
                }
            });
            // Counts this egg and re-enables the other one, which OnDragEndAction disabled
            // together with this egg.
            if (egg == egg1)
            {
                eggSplitCount++;
                enableDrag(egg2);
            }
            else if (egg == egg2)
            {
                eggSplitCount++;
                enableDrag(egg1);
            }
        });
        
    }
    #endregion
}

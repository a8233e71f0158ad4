/*
 * Runs the batter-pouring stage: the bowl and spoon slide in, the player drags the spoon twice to
 * fill two machine slots, then taps the machine button to start a timed freeze that ends with the
 * next button. Start wires the drag callbacks. Drag begin loads the spoon, and drag end animates
 * the pour into the first empty slot. The second pour hides the tools and closes the machine.
 * Which slots are filled is read from whether batterInMachine1 and batterInMachine2 are active, so
 * both pours happen only if these objects start inactive.
 */
using UnityEngine;
using DG.Tweening;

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
    /// Rest positions, captured once the slide-in finishes; after each pour the batter sprite is
    /// reset and the spoon returned to them.
    /// </summary>
    Vector3 batterInSpoonOriPos = Vector3.zero;
    Vector3 spoonOriPos = Vector3.zero;

    void Start()
    {
        base.Start();

        UIManager.instance.LockScreen(2);

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
        // Both tools move 4 units left over 1s. The positions are read in the spoon's OnComplete,
        // so they hold the slid-in spots rather than the off-screen start.
        bowl.transform.DOBlendableMoveBy(new Vector3(-4f,0f,0f), 1f);
        spoon.transform.DOBlendableMoveBy(new Vector3(-4f, 0f, 0f), 1f).OnComplete(()=> {
            batterInSpoonOriPos = batterInSpoon.transform.localPosition;
            spoonOriPos = spoon.transform.position;
            enableDrag(spoon);
            FingerScript.doUpdownFinger(finger.transform, spoon.transform.position);

            Debug.Log("batterInSpoonOriPos: " + batterInSpoonOriPos);
            Debug.Log("spoonOriPos: " + spoonOriPos);
        });

        spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        _nextButtonClick += nextButtonClick;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 单击事件
    /// </summary>
    public void OnClickSingle(GameObject go)
    {
        Debug.Log("go.name: " + go.name);
        switch (go.name)
        {
            case "MachineStartBtn":
                startMachine();
                // The machine's parent slides to x = 0 in half a second while the timed sequence
                // from startMachine runs.
                machineClose.transform.parent.DOMoveX(0, .5f);
                FingerScript.HideFinger(finger);
                break;
        }
    }

    void OnDragBeginAction(SpriteDrag spriteDrag)
    {
        Debug.Log("OnDragBeginAction: " + spriteDrag.gameObject.name);
        switch (spriteDrag.gameObject.name)
        {
            case "Spoon":
                spoonPreAction();
                break;
        }
    }

    void OnDragEndAction(SpriteDrag spriteDrag)
    {
        Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
        switch (spriteDrag.gameObject.name)
        {
            case "Spoon":
                spoonAction();
                // Dragging stops once the spoon is released. Only the first pour turns it back on,
                // so a third drag cannot start.
                spriteDrag.enabled = false;
                FingerScript.HideFinger(finger);
                break;
        }
    }

    void spoonPreAction()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice cream.mp3"));
        batterInSpoon.SetActive(true);
        // Swaps the spoon to its loaded sprite; batterInSpoonAction restores spoon0.png when the
        // spoon returns.
        spoon.GetComponent<DynamicAsset>().url = "icecream_cut/6/spoon.png";
    }

    void spoonAction()
    {
        Sequence seq = DOTween.Sequence();
        float x = 0;
        float y = 0;
        // Picks the target slot: slot 1 while it is inactive, otherwise slot 2. The spoon stops 3
        // units above that slot so the batter can drop into it.
        if (!batterInMachine1.active)
        {
            x = batterInMachine1.transform.position.x;
            y = batterInMachine1.transform.position.y;
        }
        else if(!batterInMachine2.active)
        {
            x = batterInMachine2.transform.position.x;
            y = batterInMachine2.transform.position.y;
        }
        seq.Append(spoon.transform.DOMove(new Vector3(x, y + 3, 0f), 1f));
        seq.AppendCallback(() => {
            batterInSpoonAction(spoon);
        });
    }

    void batterInSpoonAction(GameObject pSpoon)
    {
        if(!batterInMachine1.active)
        {
            // The batter keeps its x and falls to the slot's y over 1s. It then becomes the slot
            // batter and snaps back to its stored local spot inside the spoon.
            batterInSpoon.transform.DOMove(new Vector3(batterInSpoon.transform.position.x, batterInMachine1.transform.position.y, 0f), 1f).OnComplete(()=> {

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                batterInMachine1.SetActive(true);
                batterInSpoon.SetActive(false);
                batterInSpoon.transform.localPosition = batterInSpoonOriPos;
                spoon.transform.DOMove(spoonOriPos, 1f).OnComplete(()=> { 
                    // Re-enabling drag here is what lets the player make the second pour.
                    spoon.GetComponent<SpriteDrag>().enabled = true;
                spoon.GetComponent<DynamicAsset>().url = "icecream_cut/6/spoon0.png";
                });
            });
        }
        else if (!batterInMachine2.active)
        {
            batterInSpoon.transform.DOMove(new Vector3(batterInSpoon.transform.position.x, batterInMachine2.transform.position.y, 0f), 1f).OnComplete(() => {

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pouring sauce.mp3"));
                batterInMachine2.SetActive(true);
                batterInSpoon.SetActive(false);
                batterInSpoon.transform.localPosition = batterInSpoonOriPos;
                spoon.transform.DOMove(spoonOriPos, 1f).OnComplete(() => {
                    spoon.GetComponent<DynamicAsset>().url = "icecream_cut/6/spoon0.png";

                // After the second pour both tools slide 4 units right, undoing the slide-in. The
                // closed machine and the finger hint then point the player at the start button.
                bowl.transform.DOBlendableMoveBy(new Vector3(4f, 0f, 0f), 1f);
                    spoon.transform.DOBlendableMoveBy(new Vector3(4f, 0f, 0f), 1f);

                    machineClose.SetActive(true);
                    machineOpen.SetActive(false);
                    FingerScript.doUpdownFinger(finger.transform, machineBtn.transform.TransformPoint(Vector3.zero));
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open Close Door.mp3"));
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
                });
            });
        }
    }

    void startMachine()
    {
        AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Your ice cream cone will be ready soon.mp3"), 1f, 1f);
        machineLight.SetActive(true);
        machineLight.GetComponent<DynamicAsset>().url = "icecream_cut/6/light3.png";
        Sequence seq = DOTween.Sequence();
        // Each loop fades out and back in over 2s, so 5 loops take 10s. This matches the 10s
        // interval in seqSub, so the blinking ends as the batter is swapped.
        seq.Append(machineLight.GetComponent<SpriteRenderer>().DOFade(0, 1f));
        seq.Append(machineLight.GetComponent<SpriteRenderer>().DOFade(1, 1f));
        seq.SetLoops(5);

        Sequence seqSub = DOTween.Sequence();
        seqSub.AppendInterval(10);
        seqSub.AppendCallback(() => {
            machineLight.GetComponent<DynamicAsset>().url = "icecream_cut/6/light2.png";
            AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Yummy.mp3"));
            // Both slots switch to the finished sprite and are reset to local (0, 0.3, 0) with no
            // rotation.
            batterInMachine1.GetComponent<DynamicAsset>().url = "icecream_cut/6/batter1.png";
            batterInMachine1.transform.localPosition = new Vector3(0, 0.3f, 0f);
            batterInMachine1.transform.rotation = Quaternion.Euler(Vector3.zero);
            batterInMachine2.GetComponent<DynamicAsset>().url = "icecream_cut/6/batter1.png";
            batterInMachine2.transform.localPosition = new Vector3(0, 0.3f, 0f);
            batterInMachine2.transform.rotation = Quaternion.Euler(Vector3.zero);
        });
        // One second after the swap the door opens and the next button is shown, so the whole run
        // takes 11s.
        seqSub.AppendInterval(1);
        seqSub.AppendCallback(()=> {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open Close Door.mp3"));
            machineClose.SetActive(false);
            machineOpen.SetActive(true);
            showNextButton();
        });
    }

    protected virtual void nextButtonClick()
    {
        goStep(7);
    }
}

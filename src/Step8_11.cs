/*
 * Runs the freezing mini-game. The mould drops into the machine, the player taps the door to close
 * it, taps the button to start freezing and taps it again to stop. Progressing raises a slider by
 * 0.01 every 0.1 s and sorts it into three bands: not yet, frozen (0.7 up to 0.85) and over-frozen
 * (0.85 and above), storing the result in frozenSuccess. Stopping opens the door and lifts the
 * mould out. A frozen result shows the next button; any other result resets the step and runs
 * Comeout again.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Step8_11 : StepBase
{
    public GameObject mold;

    public GameObject machineDoor;
    public GameObject machineBtn;

    public GameObject mixInMold;
    public GameObject progress;
    public GameObject statesOk;

    public GameObject spicInMold;
    public GameObject sprinkleInMold;


    /// <summary>
    /// True between StartMachine and StopMachine; decides whether a button tap starts or stops the
    /// machine.
    /// </summary>
    private bool machingWorking;
    /// <summary>
    /// Holds the mould's position before it drops in, recorded on every PutMoldToMachine, and is
    /// used to lift the mould back out.
    /// </summary>
    private Vector3 moldOriPos;
    /// <summary>
    /// Holds the door position recorded just before closing, used to slide the door open again.
    /// </summary>
    private Vector3 machineDoorOpenPos;
    /// <summary>
    /// Set on each Progressing tick; it is true only while the slider is in the 0.7 to 0.85 band.
    /// </summary>
    private bool frozenSuccess;
    private bool playedSucess;
    private bool playedFailed;
    private bool playedWarning;
    private string newIcecreamName = "milkyway";
    // Use this for initialization
    void Start()
    {
        base.Start();
    }
    protected override void Comeout()
    {
        // Removing before adding keeps a single subscription, since GetMoldFromMachine calls
        // Comeout again after a failed attempt.
        _nextButtonClick -= nextButtonClick;
        _nextButtonClick += nextButtonClick;
        string topIceCreamName = GetComponentInParent<ClassicIceCream>().newIcecreamName;
        if (topIceCreamName.Length > 0)
        {
            newIcecreamName = topIceCreamName;
        }

        mixInMold.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/8-5/2/" + newIcecreamName + ".png";

        progress.GetComponent<Slider>().value = 0;
        PutMoldToMachine();
    }

    protected override void ResetOriData(GameObject go)
    {
        // Clears the result and the once-only sound flags so a retry starts fresh; Comeout and
        // StartMachine zero the slider.
        base.ResetOriData(go);

        frozenSuccess = false;
        playedSucess = false;
        playedFailed = false;
        playedWarning = false;
        machingWorking = false;
        statesOk.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Each tap on the start button disables the button. Progressing re-enables it only on reaching
    /// 0.7, so the machine can be stopped only from that point on.
    /// </summary>
    public void OnClickSingle(GameObject go)
    {
        Debug.Log("go.name: " + go.name);
        FingerScript.HideFinger(finger);
        switch (go.name)
        {
            case "MachineStartBtn":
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
                }
                break;
            case "MachineDoor":
                CloseMachineDoor();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open and close door.mp3"));
                break;
        }
    }


    /// <summary>
    /// Waits 1 s, drops the mould to y = 0.5 over 1 s, then makes the door tappable and places the
    /// bouncing hint 2 units above the machine button.
    /// </summary>
    private void PutMoldToMachine()
    {

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Rolling pin fall.mp3"), 1, 1);


        moldOriPos = mold.transform.position;
        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(1);
        seq.Append(mold.transform.DOMoveY(0.5f, 1.0f)).OnComplete(() =>
        {
            Vector3 pos = machineBtn.transform.TransformPoint(Vector3.zero);
            pos = new Vector3(pos.x, pos.y + 2, 0);

            enableTouch(machineDoor);
            FingerScript.doUpdownFinger(finger.transform, pos);
        });
    }

    /// <summary>
    /// After 0.2 s the mould rises to its recorded y. The outcome then either shows the next button
    /// or restarts the step from its initial state.
    /// </summary>
    private void GetMoldFromMachine()
    {     
        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(0.2f);

        seq.Append(mold.transform.DOMoveY(moldOriPos.y, 1.0f));
        seq.AppendCallback(()=>
        {
            if (frozenSuccess)
            {
                showNextButton();
            }
            else
            {
                ResetOriData(this.gameObject);
                Comeout();
            }
        });
    }

    /// <summary>
    /// Slides the door to x = 0, and only after that lets the machine button be tapped.
    /// </summary>
    private void CloseMachineDoor()
    {
        disableTouch(machineDoor);
        machineDoorOpenPos = machineDoor.transform.position;
        machineDoor.transform.DOMoveX(0, 1.0f).OnComplete(() =>
        {
            enableTouch(machineBtn);
            Vector3 pos = machineBtn.transform.TransformPoint(Vector3.zero);
            FingerScript.doUpdownFinger(finger.transform, pos);
        });
    }

    private void OpenMachineDoor()
    {
        disableTouch(machineBtn);
        // Stops the alarm that Progressing may have started before the door slides back and the
        // mould comes out.
        AudioManager.Instance.StopSoundEffect(AudioPathManager.Instance.GetSoundPath("Digital alarm clock warning.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open and close door.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Good job.mp3"));
        machineDoor.transform.DOMoveX(machineDoorOpenPos.x, 1.0f).OnComplete(()=>
        {
            GetMoldFromMachine();
        });
    }


    /// <summary>
    /// Worked example: after about 70 ticks, roughly 8 s after StartMachine counting the 1 s delay,
    /// the value reaches 0.7. The first tick in that band plays the success sounds and a later one
    /// plays the alarm once. From 0.85 the mould shows the over-frozen sprites, and at 1.0 the
    /// repeat is cancelled.
    /// </summary>
    private void Progressing()
    {
        Debug.Log("Progressing");
        progress.GetComponent<Slider>().value += 0.01f;
        float pro = progress.GetComponent<Slider>().value;

        if (pro >= 1.0f)
        {
            CancelInvoke("Progressing");
            frozenSuccess = false;
        }
        else if (pro >=0.85f)
        {
            if (!playedFailed)
            {
                playedFailed = true;
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ice craking.mp3"));
            }
            machineDoor.GetComponent<DynamicAsset>().url = "icecream_cut/18/door2.png";
            mixInMold.GetComponent<DynamicAsset>().url = "icecream_cut/18/freeze_off.png";
            // Sets the spice and every sprinkle child one sorting order below the mix, so they are
            // drawn behind the over-frozen sprite.
            int mixIceCreamSortingOrder = mixInMold.GetComponent<SpriteRenderer>().sortingOrder;
            spicInMold.GetComponent<SpriteRenderer>().sortingOrder = mixIceCreamSortingOrder-1;
            SpriteRenderer[] sprinkles = sprinkleInMold.GetComponentsInChildren<SpriteRenderer>();
            for (int i =0; i< sprinkles.Length; i++)
            {
                sprinkles[i].sortingOrder = mixIceCreamSortingOrder - 1;
            }
            frozenSuccess = false;
        }else if (pro >= 0.7f)
        {
            mixInMold.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/8-5/3/" + newIcecreamName  + ".png";
            UIManager.instance.UnlockScreen();
            statesOk.SetActive(true);
            enableTouch(machineBtn);
            frozenSuccess = true;
            if (!playedSucess)
            {
                playedSucess = true;
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Ding.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
            }
            else if (!playedWarning)
            {
                playedWarning = true;
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Digital alarm clock warning.mp3"));
            }
        }
    }


    private void StartMachine()
    {
        // Loops the freezer sound, resets the slider and starts ticking every 0.1 s after a 1 s
        // delay.
        AudioManager.Instance.PlayMusic(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"),1, true);
        machingWorking = true;
        machineBtn.GetComponent<DynamicAsset>().url = "icecream_cut/18/off.png";
        progress.GetComponent<Slider>().value = 0;
        InvokeRepeating("Progressing", 1, 0.1f);
    }

    private void StopMachine()
    {
        AudioManager.Instance.StopMusicByPath(AudioPathManager.Instance.GetSoundPath("Freezer running.mp3"));
        machingWorking = false;
        machineBtn.GetComponent<DynamicAsset>().url = "icecream_cut/18/on1.png";
        // Ticking stops before the door opens, so the frozenSuccess value from the last tick
        // decides the outcome.
        CancelInvoke("Progressing");

        OpenMachineDoor();
    }

    /// <summary>
    /// Switches to step 8 and tells the Step8 sibling under the same parent that the ice cream is
    /// finished.
    /// </summary>
    protected virtual void nextButtonClick()
    {
        goStep(8);
        transform.parent.GetComponentInChildren<Step8>().OnIceCreamMakeDone();
    }
}

/*
 * Starts the classic ice cream module. On Start it takes the module lock, counts one more play,
 * reports entry to the module manager and passes the step names to the base class. It then stops
 * all audio and starts background music plus two voice-overs. Update does nothing.
 */
using UnityEngine;

public class ClassicIceCream : ModuleBase
{
    public string newIcecreamName;

    public static float animateInDuration = 1.0f;
    public static float animateOutDuration = 1.0f;

    /// <summary>
    /// Names handed to InitSteps. There is no "Step5", and Step8 is followed by sub-steps such as
    /// "Step8_1" and "Step8_11".
    /// </summary>
    private string[] stepNames = new string[] {
        "Step1"
        ,"Step2"
        ,"Step3"
        ,"Step4"
        ,"Step6"
        ,"Step7"
        ,"Step8"
        ,"Step8_1"
        ,"Step8_2"
        ,"Step8_4"
        ,"Step8_6"
        ,"Step8_7"
        ,"Step8_8"
        ,"Step8_10"
        ,"Step8_11"
        ,"Step9"
        ,"StepEat"
    };

    // Use this for initialization
    void Start()
    {
        InitLock("ClassicIceCream");

        UIManager.instance.playCount++;
		ModuleManager.Instance.EnterModule ("food0.0_unicornsundeaicecream_icecream\n");
        InitSteps(stepNames);

        // Everything is stopped first, so audio left over from a previous module does not play
        // under this module's music and voice-overs.
        AudioManager.Instance.StopAll();
        AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Uplifting inspiration.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("People always love classic ice cream.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Let's make some with funny waffle cone maker.mp3"), 1.0f, 3.1f);
    }

    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Sets up the macaron ice cream sandwich module when it starts. It registers its step list, counts
 * a play, enters the module, and starts the music and opening voice lines.
 */
using UnityEngine;
using DG.Tweening;

public class MacaronIceCreamSandwich : ModuleBase {
	private string[] stepNames = new string[] {"Step1", "Step2", "Step3", "Step4", "Step5", "Step6", "Step8", 
		"Step9", "Step10", "Step11", "Step12", "Step13", "Step14", "Step15", "Step16", "StepEat"};

	/// <summary>
	/// Step11 reads this to pick the bag and roll textures, and uses 5 unless this value is above
	/// zero.
	/// </summary>
	public int mixColorIndex = 0;

	void Start () {
		// When InitLock returns true, the shop lock's button is clicked half a second later.
		if (InitLock("MacaronIceCreamSandwich")) {
			ScheduleManager.Schedule(() => {
				shopLock.transform.GetComponent<ButtonClickHandle>().Click();
			}, .5f);
		}

		UIManager.instance.playCount++;
		ModuleManager.Instance.EnterModule("food0.0_unicornsundeaicecream_macaronicecream", false);
		InitSteps(stepNames);
		AudioManager.Instance.StopAll();
		AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("Uplifting inspiration.mp3"));
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Do you know the hottest icy desserts.mp3"));
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Let's make some with lovely macaron.mp3"), 1f, 4.6f);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

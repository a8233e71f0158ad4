/*
 * Runs the full store popup. It finds its two buttons by child name and sends the no-ads purchase
 * to IapManager (StoreUI.Init wires BtnBuyDeco), playing a click sound on each press. Start runs Init
 * and marks the store as showing, and OnDestroy clears that mark after the base cleanup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MainStoreUI : StoreUI
{
	private Button noADsBtn;
	private Button buyDecoBtn;

	private void Awake()
	{
		// The children must be named exactly BtnNoADs and BtnBuyDeco; if one is missing, Find
		// returns null and GetComponent throws.
		noADsBtn = transform.Find("BtnNoADs").GetComponent<Button>();
		noADsBtn.onClick.AddListener (OnNoADsBtn);
		buyDecoBtn = transform.Find("BtnBuyDeco").GetComponent<Button>();
	}

	private void Start()
	{
		Init();
		showing = true;
	}

	private void OnNoADsBtn()
	{
		Debug.Log ("OnNoADsBtn");
		IapManager.instance.BuyADs ();
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
	}

	private void OnBuyDecoBtn()
	{
		Debug.Log ("OnBuyDecoBtn");
		IapManager.instance.BuyItems ();
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
		// The showing mark is cleared after the base cleanup has run.
		showing = false;
	}
}

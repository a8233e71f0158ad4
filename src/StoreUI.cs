/*
 * Runs a store popup. Init finds five child buttons by name and hooks each one to a handler that
 * starts an IapManager action and plays the click sound. Init also subscribes to PluginManager's
 * purchase and restore success events, and any of those events calls Close. Close fires the "out"
 * trigger, destroys the object and sets DragAndScale.usefull back to true, undoing Init. OnDestroy
 * removes the event handlers again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StoreUI : MonoBehaviour {
	private Button closeBtn;
	private Button restoreBtn;
	private Button buyFullBtn;
	protected Button buyFoodBtn;
	protected Button decoBtn;

	 public static  bool showing = false;
	protected bool showDeco;

	protected Animator animator;

	/// <summary>
	/// Must run before any button, event or Close is used, since it fills the button fields and the
	/// animator; a missing child name makes transform.Find return null and the GetComponent call
	/// throw.
	/// </summary>
	protected void Init () {
		closeBtn = transform.Find("BtnClose").GetComponent<Button> ();
		restoreBtn = transform.Find("BtnRestore").GetComponent<Button> ();
		buyFullBtn = transform.Find("BtnBuyFull").GetComponent<Button> ();
        buyFoodBtn = transform.Find("BtnBuyTools").GetComponent<Button> ();
        decoBtn = transform.Find("BtnBuyDeco").GetComponent<Button> ();

		closeBtn.onClick.AddListener(OnCloseBtn);
		restoreBtn.onClick.AddListener(OnRestoreBtn);
		buyFullBtn.onClick.AddListener(OnBuyFullBtn);
        buyFoodBtn.onClick.AddListener(OnBuyFoodsBtn);
        decoBtn.onClick.AddListener(OnBuyDecoBtn);

		// These subscriptions are the only path from a finished store action back to Close.
		PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
		PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;
		PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;

		animator = transform.GetComponent<Animator>();
        DragAndScale.usefull = false;

        AudioManager.Instance.PlaySoundEffect("");

        // showDeco must be set before Init runs; then the food button is hidden and decoBtn is shown
        // in its place.
        if (showDeco) {
            buyFoodBtn.gameObject.SetActive(false);
            decoBtn.gameObject.SetActive(true);
        } 
	}

	/// <summary>
	/// Unhooks the handlers added in Init so the PluginManager instance stops calling Close on this
	/// destroyed screen.
	/// </summary>
	protected virtual void OnDestroy()
	{
		PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
		PluginManager.Instance.OnRestoreSuccessEvent -= OnRestoreSuccess;
		PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
	}

	protected void Close () {
		animator.SetTrigger("out");
		Destroy(gameObject);
        DragAndScale.usefull = true;
	}

	private void OnCloseBtn() {
        // The helper strips the extension, so this plays "Music/Sounds/Click button".
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true));
		Close ();
	}

	private void OnRestoreBtn() {
        Debug.Log("restore");
        IapManager.instance.Restore();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true));
	}

	private void OnBuyFullBtn() {
        Debug.Log("OnBuyFullBtn");
        IapManager.instance.BuyAll();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true));
	}

	private void OnBuyFoodsBtn() {
        Debug.Log("OnBuyFoodsBtn");
        IapManager.instance.BuyFoods();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true));
	}

    private void OnBuyDecoBtn() {
        Debug.Log("OnBuyDecoBtn");
        IapManager.instance.BuyItems();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true));
    }

	private void OnPurchaseSuccess (string iapId) {
		Debug.Log("OnPurchaseSuccess: " + iapId);
		Close ();
	}

	private void OnRestoreSuccess (string iapId) {
		Debug.Log("OnRestoreSuccess: " + iapId);
		Close ();
	}

	/// <summary>
	/// Closes for any result count, zero included.
	/// </summary>
	private void OnRestoreQuerySuccess (string[] iapIds) {
		Debug.Log("OnRestoreQuerySuccess: " + iapIds.Length);
		Close ();
	}
}

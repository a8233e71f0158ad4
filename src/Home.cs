/*
 * Drives the home screen. On start it enters the home module, restarts audio with background music
 * and a voice-over, and shows a bottom banner ad unless IapManager.CheckADRights returns true.
 * Button handlers start the map transition, open the store panel, show the rate-us popup or open
 * the privacy page, each with a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class Home : MonoBehaviour
{

    public GameObject btnPlay;

    string iosPrivacyUrl = "https://www.game-studio.example/privacy-policy/";

    string androidPrivacyUrl = "https://www.game-studio.example/privacy-policy/";


    // Use this for initialization
    void Start()
    {
        ModuleManager.Instance.EnterModule("food0.0_unicornsundeaicecream_home", false);
        AudioManager.Instance.StopAll(false);
        AudioManager.Instance.PlayBgMusic(AudioPathManager.Instance.GetBGMusicPath("The happy pop.mp3"), true);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Unicorn Sundae Ice Cream.mp3"));

        if (!IapManager.instance.CheckADRights())
        {
            var plugin = PluginManager.Instance.adsPlugin;
            plugin.ShowAd(ADType.Banner_Bottom);
        } 
       
    }

    // Update is called once per frame
    void Update()
    {

    }

    void GoToMapScene() {
        SceneManager.LoadScene("Map");
    }

    public void PlayAction() {
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        // Invoke finds GoToMapScene by name, so renaming that method breaks this call silently.
        // The 1.2 s delay lets the button particles play before the Map scene loads.
        Invoke("GoToMapScene", 1.2f);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetUISoundPath("start.mp3"));
    }



    public void OnClickStore()
    {
        // GameObject.Find needs the exact hierarchy path; if ShopCanvas is missing or inactive,
        // Find returns null and reading transform throws.
        Transform parent = GameObject.Find("Canvas/ShopCanvas").transform;
        UIManager.ShowMainStoreUI(parent);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
    }

    public void OnClickRateus()
    {
        BasePopUp.Show<RateUsPopUp>("Prefabs/RateUsPopUp");
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
    }

    public void OnClickPrivacy() {
        Application.OpenURL(androidPrivacyUrl);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
    }




}

/*
 * Runs the flavor-choosing stage. A list of ten flavors is shown. Flavors marked as made in
 * PlayerPrefs can be spooned into up to five cone slots, and unmade flavors send the player to
 * step 8_1 to make them. The made state is stored per flavor under a "Maked_" key; checkIceCream
 * reads it to pick each list icon. OnIceCreamMakeDone saves the flavor held in makeIndex and
 * refreshes the list. On next, the sprite paths of the filled slots are passed to Step9.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class Step8: StepBase
{
    public GameObject spoon;
    public GameObject icecreamInSpoon;

    private Vector3 spoonOriPos;
    /// <summary>
    /// The three arrays are indexed together by flavor position: cone sprite name, spoon sprite
    /// name and list icon name.
    /// </summary>
    private string[] iceCreamInConeNames = new string[] { "1", "2", "3", "4", "firstlove", "galaxy", "kittydarling", "milkyway", "sweetdream", "unicorn" };
    private string[] iceCreamInSpoonNames = new string[] { "spoon_1", "spoon_2", "spoon_3", "spoon_4", "firstlove", "galaxy", "kittydarling", "milkyway", "sweetdream", "unicorn" };
    private string[] iceCreamListIcon = new string[] { "1", "2", "3", "4", "firstlove", "galaxy", "kittydarling", "milkyway", "sweetdream", "unicorn" };
    /// <summary>
    /// Flavor sent to step 8_1; it stays -1 until an unmade flavor is picked.
    /// </summary>
    private int makeIndex = -1;
    private GameObject makedIcecream;
    /// <summary>
    /// Count of scoop attempts on made flavors. Slot n of Cone1 is IceCream n, and clicks beyond
    /// icecreamMaxNumber do nothing.
    /// </summary>
    private int icecreamIndex;
    private int icecreamMaxNumber = 5;

    public GameObject iceCreamList;
    public Transform itemsParent;
    void Start()
    {
        base.Start();

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3"));
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow so many flavors which one do you want to try.mp3"));

        spoonOriPos = spoon.transform.position;

        // The first four flavors are written as made every time the stage starts, so only flavors
        // from index 4 on can be unmade.
        for (int i = 0; i < 4; i++)
        {
            string iceCreamName = iceCreamInConeNames[i];
            string key = "Maked_" + iceCreamName;
            PlayerPrefs.SetInt(key, 1);
        }
        checkIceCream();

        ScheduleManager.Schedule(() =>
        {
            FingerScript.doUpdownFinger(
                finger.transform,
                iceCreamList.transform.position + new Vector3(2f, -3f, 0)
                );
        }, 1f);

        _nextButtonClick += nextButtonClick;
        initLock(itemsParent.gameObject, ItemType.eIcecreamFoodColor);
    }

    //初始化所有道具的锁
    void initLock(GameObject itemParent, ItemType type)
    {
        foreach (Transform t in itemParent.transform)
        {
            GameObject go = t.gameObject;
            // Items are named by number; for example, a child named "3" gets lock index 4.
            int idx = int.Parse(go.name) + 1;
            lockItem(go, type, idx);
        }
    }

    void lockItem(GameObject go, ItemType type, int idx)
    {
        var handle = go.transform.GetComponent<ButtonClickHandle>();
        if (handle == null)
        {
            handle = go.AddComponent<ButtonClickHandle>();
        }
        Transform canvas = GameObject.Find("Canvas/ShopCanvas").transform;
        handle.popCanvas = canvas.transform;
        // Every item shares the same select and unlock handlers. The lock is set up as a video
        // lock for this item type and index.
        handle.onClick = OnIcecreamSelect;
        handle.OnUnlock = OnIcecreamUnlock;
        handle.InitLock(type, idx, false, LockType.eVideoLock);
    }

    void Update()
    {

    }

    /// <summary>
    /// 解锁之后播放粒子
    /// </summary>
    void PlayParticles(Transform parent)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("Particle2/Prefab/Dec"));
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<Particle2DSystem>().sortingOrder = 4;

        go.GetComponent<Particle2DSystem>().Play();
    }

    /// <summary>
    /// The effect is parented to makedIcecream, so checkIceCream must set it before this runs.
    /// </summary>
    void PlayParticles()
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("Particle2/Prefab/Dec"));
        go.transform.parent = makedIcecream.transform;
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<Particle2DSystem>().sortingOrder = 4;

        go.GetComponent<Particle2DSystem>().Play();
    }

    void checkIceCream()
    {
        Debug.Log("Step8::checkIceCream");
        for (int i = 0; i < iceCreamList.transform.childCount; i++)
        {
            GameObject icecreamNode = iceCreamList.transform.GetChild(i).gameObject;
            // Child i of the list is matched to flavor i, so the list order must follow
            // iceCreamInConeNames.
            string iceCreamName = iceCreamInConeNames[i];
            string key = "Maked_" + iceCreamName;
            if (PlayerPrefs.GetInt(key) > 0)
            {
                Debug.Log("Step8::checkIceCream: " + key);
                icecreamNode.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/icecream_cut/8/" + iceCreamListIcon[i]);
                // Only the flavor just made (makeIndex) gets the particle burst, 1s after the
                // refresh.
                if(i == makeIndex)
                {
                    makedIcecream = icecreamNode;
                    Invoke("PlayParticles", 1f);
                }
            }
            else
            {
                icecreamNode.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/icecream_cut/8/name/" + iceCreamListIcon[i]);
            }
        }
    }

    void saveIceCream(int pIndex)
    {
        Debug.Log("Step8::saveIceCream: " + pIndex);
        // Called with makeIndex, so nothing is saved while it is still -1.
        if (pIndex >= 0)
        {
            string iceCreamName = iceCreamInConeNames[makeIndex];
            string key = "Maked_" + iceCreamName;
            Debug.Log("Step8::saveIceCream: " + key);
            PlayerPrefs.SetInt(key, 1);
        }
    }

    public void OnIceCreamMakeDone()
    {
        Debug.Log("Step8::OnIceCreamMakeDone");
        saveIceCream(makeIndex);
        checkIceCream();
    }

    void OnIcecreamUnlock(GameObject go)
    {
        ScheduleManager.Schedule(() =>
        {
            PlayParticles(go.transform);
        }, 0.5f);
    }

    public void OnIcecreamSelect(GameObject go)
    {
        // Clicks are ignored while this stage object is inactive.
        if (!gameObject.activeSelf) return;
        FingerScript.HideFinger(finger);
        // List items are named from 1: a child named "3" selects index 2.
        int index = int.Parse(go.name) - 1;
        Debug.Log("Step8::iceCreamName: " + iceCreamInConeNames[index]);
        string iceCreamName = iceCreamInConeNames[index];
        string key = "Maked_" + iceCreamName;
        if (PlayerPrefs.GetInt(key) <= 0)
        {
            // For an unmade flavor, leave for the making stage and remember which flavor was
            // chosen, so it can be saved when making ends.
            goStep("8_1");
            hideNextButton();
            makeIndex = index;
            GetComponentInParent<ClassicIceCream>().newIcecreamName = iceCreamInConeNames[makeIndex];

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
        }
        else
        {
            icecreamIndex++;
            // The counter is raised before the check, so after five scoops it keeps growing on
            // each click while nothing happens; nextButtonClick caps it.
            if (icecreamIndex > icecreamMaxNumber)
            {
                return;
            }
            // The screen stays locked through the 3s spoon sequence and is unlocked in its last
            // callback.
            UIManager.instance.LockScreen();
            GameObject icecreamInCone = transform.Find("Cone1/IceCream" + icecreamIndex).gameObject;
            Sequence seq = DOTween.Sequence();
            Vector3 pos = go.transform.position;

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Spoon ice into snow cone.mp3"));
            // The spoon goes to the clicked item offset by (1.6, 1.05) and tilts 30 degrees to
            // scoop. The flavor then shows in the spoon, which levels and moves onto the target
            // slot.
            seq.Append(spoon.transform.DOMove(pos + new Vector3(1.6f, 1.05f, 0f), 1f));
            seq.Append(spoon.transform.DORotate(new Vector3(0f, 0f, 30), 0.5f));
            seq.AppendCallback(() =>
            {
                icecreamInSpoon.SetActive(true);
                icecreamInSpoon.GetComponent<DynamicAsset>().url = "icecream_cut/8/spoon_ice/" + iceCreamInSpoonNames[index] + ".png";
            });
            seq.Append(spoon.transform.DORotate(new Vector3(0f, 0f, 0), 0.5f));
            seq.Append(spoon.transform.DOMove(icecreamInCone.transform.position, 1f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Bread fall.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices8));

                icecreamInCone.SetActive(true);
                icecreamInCone.GetComponent<DynamicAsset>().url = "icecream_cut/8/cone_ice/" + iceCreamInConeNames[index] + ".png";
                icecreamInSpoon.SetActive(false);
                spoon.transform.DOMove(spoonOriPos, 1f);
                UIManager.instance.UnlockScreen();
                showNextButton();
            });
        }
    }

    void nextButtonClick()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Well done.mp3"));
        // The array always has five entries, and only the first min(icecreamIndex, 5) are filled;
        // with two scoops, entries 2 to 4 stay null.
        string[] paths = new string[icecreamMaxNumber];
        for (int i = 0; i < icecreamIndex && i < icecreamMaxNumber; i++)
        {
            GameObject icecreamInCone = transform.Find("Cone1/IceCream" + (i + 1)).gameObject;
            paths[i] = icecreamInCone.GetComponent<DynamicAsset>().url;
        }
        goStep(9).GetComponent<Step9>().icePaths = paths;
    }
}

/*
 * Runs the ice-cream decoration step: the player picks a category toggle, which fills a horizontal
 * scroll list with that category's icons, and then picks an icon, which places or applies the
 * matching decoration. Start shows the ice pieces and sizes the drag area, loads the "Icing" list,
 * and locks the category toggles. OnSortToggle and OnClickItem only go ahead when IapManager
 * grants rights, and both keep GameData.instance.itemType and the lower-cased sortName in step
 * with each other. When the next button is pressed, the base layer and the decoration layers are
 * captured into separate sprites and painters, and control passes to the sibling "StepEat".
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class Step9 : StepBase {

    public Transform scrollRect;
    public Transform scrollItem;
    public Transform itemsParent;
    public Transform drawSprinkles;
    public Transform sortParent;

    public ScreenCaptureRect decorationCapture;
    [Space()]
    public SpriteRenderer nextStepBaseDisplay;
    public SpriteRenderer nextStepDecorationDisplay;
    [Space()]
    public RenderTexturePainter eatStepBasePainter;
    public RenderTexturePainter eatStepDecorationPainter;
    [Space()]
    public Transform iceBase;
    public Transform chocolateBase;
    public Transform decorationBase;
    /// <summary>
    /// Array position decides which child lights up: entry i activates "Ice{i+1}", so skipped
    /// entries leave gaps rather than shifting later pieces down.
    /// </summary>
    public string[] icePaths;

    public GameObject ice;
    /// <summary>
    /// Category toggle name mapped to a 1-based position. Subtracting one gives the lock index that
    /// both initLock and the rights check in OnSortToggle use. Every child of sortParent must be
    /// named with one of these keys, or the lookup throws.
    /// </summary>
    private Dictionary<string, int> decoSort = new Dictionary<string, int>(){
        { "Icing", 1 },
        { "Syrup", 2 },
        { "Sprinkles", 3 },
        { "Fruit", 4 },
        { "Candy", 5 },
        { "Coating", 6 } 
    };
    /// <summary>
    /// Lower-case form of the current category. It is used as a resource folder, as a child name
    /// under Tool/Decorations and as a showDecoration case.
    /// </summary>
    string sortName;
    /// <summary>
    /// 1-based number of the last chosen item. The sprinkles case reads this field rather than its
    /// parameter, so it must be set before showDecoration runs.
    /// </summary>
    int itemIndex;
    RectTransform selectedItem;

    void Start () {
        DragAndScale.dragRect = transform.Find ("Canvas/DragRect").GetComponent<RectTransform> ();
        // showIce also resizes the drag rect, which DragAndScale reads through the static assigned
        // just above.
        this.showIce(icePaths);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Selection bar move in.mp3"), 1, 0);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath( "Time to decorate.mp3"), 1, 0);

        ShowItems ("Icing");
        ScrollItems ();
        // StepBase clears this event after it fires, so nextButtonClick runs at most once per
        // subscription.
        _nextButtonClick += nextButtonClick;
        initLock(sortParent.gameObject, ItemType.eIcecreamFoodSprinkles);
    }

    // Update is called once per frame
    void Update () {

    }

    private void initLock(GameObject itemParent, ItemType type) {
		foreach (Transform child in itemParent.transform) {
            GameObject _go = child.gameObject;
            // For example, a child named "Fruit" maps to 4, so it gets lock index 3.
            lockItem(_go, type, decoSort[_go.name] - 1);
        }
    }

    void lockItem(GameObject go, ItemType type, int idx) {
        ScrollRectItemClickHandle clickHandle = go.transform.GetComponent<ScrollRectItemClickHandle>(); 
        if (clickHandle == null) {
            clickHandle = go.AddComponent<ScrollRectItemClickHandle>();
        }

        // GameObject.Find only returns active objects, so the shop canvas has to be active at this
        // point.
        Transform popParent = GameObject.Find("Canvas/ShopCanvas").transform;
        clickHandle.popCanvas = popParent.transform;
        clickHandle.onClickItem = OnSortToggle;
        clickHandle.InitLock(type, idx, false, LockType.eVideoLock);
    }

    private void showIce(string[] paths) {
        // Starts at 1 and gains one per non-empty path. With two pieces shown, endCount is 3.
        int endCount = 1;
        for (int i = 0; i < paths.Length; i++) {
            if (paths[i] != null && paths[i].Length > 0) {
                GameObject ice = this.transform.Find("Tool/Decorations/Ice" + (i + 1)).gameObject;
                ice.GetComponent<DynamicAsset>().url = paths[i];
                ice.SetActive(true);
                endCount += 1;
            }
        }
        float[] dragRectTops = new float[]{
            -474,
            -417,
            -353,
            -280,
            -203
        };
        RectTransform dragRect = GameObject.Find("Canvas/DragRect").GetComponent<RectTransform>();
        // The table index is endCount - 2, so two shown pieces pick -417. Between one and five
        // non-empty paths keeps the index within the five entries.
        dragRect.offsetMax = new Vector2(-300, dragRectTops[endCount - 2]);
    }

    public void OnSortToggle(Transform toggle) {
        // A toggle group also calls this when a toggle turns off, and those calls are ignored.
        if (!toggle.GetComponent<Toggle> ().isOn) {
			return;
		}

        // Uses the same item type and index as initLock gave this toggle, so a locked category
        // leaves the current list untouched.
        if (!IapManager.instance.CheckRights(ItemType.eIcecreamFoodSprinkles, decoSort[toggle.gameObject.name] - 1)) {
			return;
		}

        AudioManager.Instance.PlaySoundEffect (AudioPathManager.Instance.GetSoundPath ("Click button.mp3"));
        ShowItems (toggle.gameObject.name);

        ScrollItems ();
        // Restarts sprinkle drawing at 0 so the previous category's sprinkle choice does not carry
        // over.
        drawSprinkles.GetComponent<DrawSprinkle> ().displayIndex = 0;
    }

    void ScrollItems () {
        ScheduleManager.Schedule (() => {
            ScrollRectHelper.instance.ScrollToLeft (scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
        }, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE);
    }

    /// <summary>
    /// A name outside these six leaves the previous itemType in place.
    /// </summary>
    void SetItemType(string pSortName) {
        switch (pSortName) {
            case "Icing":
                GameData.instance.itemType = ItemType.eIcecreamDecoIcing;
                break;
            case "Syrup":
                GameData.instance.itemType = ItemType.eIcecreamDecoSyrup;
                break;
            case "Sprinkles":
                GameData.instance.itemType = ItemType.eIcecreamDecoSprinkles;
                break;
            case "Fruit":
                GameData.instance.itemType = ItemType.eIcecreamDecoFruit;
                break;
            case "Candy":
                GameData.instance.itemType = ItemType.eIcecreamDecoCandy;
                break;
            case "Coating":
                GameData.instance.itemType = ItemType.eIcecreamDecoCoating;
                break;
            default:
                break;
        }
    }
    void ShowItems (string pSortName) {
        // Must run before the loop, because each item's InitLock reads GameData.instance.itemType.
        this.SetItemType(pSortName);
        sortName = pSortName.ToLower ();
        Debug.Log ("sortName: " + sortName);
        UIManager.DestroyChildren (itemsParent);
        int index = 1;
        int j = 0;
        int k = 0;
        // Loads icons 1, 2, 3 and so on until the first missing one. A gap in the numbering ends
        // the list there, even if higher numbers exist.
        while (true) {
            Sprite icon = this.GetIconSprite(sortName, index);
            if (icon != null) {
                GameObject itemGo = Instantiate (scrollItem.gameObject);
                Transform itemTran = itemGo.transform;
                itemTran.SetParent (itemsParent);
                itemTran.localScale = Vector3.one;
                // The 0-based position stored as the name is parsed back in OnClickItem, where it
                // becomes both the rights index and, plus one, the asset number.
                itemGo.name = j.ToString ();
                itemGo.SetActive (true);
                itemTran.Find ("Icon").GetComponentInChildren<Image> ().sprite = icon;

                ScrollRectItemClickHandle clickHandle = itemGo.transform.GetComponent<ScrollRectItemClickHandle>();
                if (clickHandle == null) {
                    clickHandle = itemGo.AddComponent<ScrollRectItemClickHandle>();
                }

                Transform popParent = GameObject.Find("Canvas/ShopCanvas").transform;
                clickHandle.popCanvas = popParent.transform;
                clickHandle.onClickItem = OnClickItem;
                clickHandle.InitLock(GameData.instance.itemType, k, true, LockType.eVideoLock);

                index += 1;
                j += 1;
                k += 1;
            } else {
                break;
            }
        }

        GridLayoutGroup grid = itemsParent.GetComponent<GridLayoutGroup> ();
        RectTransform rect = itemsParent.GetComponent<RectTransform> ();
        // Width of the content grows with the item count. For example, 5 items with 150 cell
        // width, 10 spacing and 20 padding on each side give 5*160+40 = 840.
        rect.sizeDelta = new Vector2 (j * (grid.cellSize.x + grid.spacing.x) + grid.padding.left + grid.padding.right,
            grid.cellSize.y);
        // Pivot and anchors sit at the left middle, so the content extends to the right and the
        // scroll starts at its left edge.
        Vector2 pivot;
        pivot.x = 0;
        pivot.y = 0.5f;
        rect.pivot = pivot;
        rect.anchorMin = pivot;
        rect.anchorMax = pivot;
    }

    /// <summary>
    /// Checks the horizontal extent only, comparing the bottom-left and top-right world corners,
    /// with 5 units of slack on each side.
    /// </summary>
    bool FullVisible (Transform subRect, Transform rect) {
        bool result = false;
        Vector3[] corners = new Vector3[4];
        Vector3[] rectCorners = new Vector3[4];
        subRect.GetComponent<RectTransform> ().GetWorldCorners (corners);
        rect.GetComponent<RectTransform> ().GetWorldCorners (rectCorners);
        if (corners [0].x > rectCorners [0].x - 5f && corners [2].x < rectCorners [2].x + 5f) {
            result = true;
        }
        return result;
    }

    void OnClickItem (Transform clickedItem) {
        Transform lastChild = null;
        int childCount = itemsParent.childCount;
        for (int i = 0; i < childCount; i++) {
            lastChild = itemsParent.GetChild (i);
        }
        int j = int.Parse (clickedItem.name);
        int lastIndex = j;

        // A half-hidden or locked item does not apply a decoration. Its click handle is flagged
        // instead.
        if (FullVisible (clickedItem, scrollRect) && IapManager.instance.CheckRights(GameData.instance.itemType, lastIndex)) {
            selectedItem = clickedItem.GetComponent<RectTransform>();
            // Item names are 0-based but the icon and asset files start at 1, so name "0" selects
            // number 1.
            itemIndex = j + 1;
            this.showDecoration (sortName, itemIndex);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10, true));

        } else {
            ScrollRectItemClickHandle clickHandle = clickedItem.GetComponent<ScrollRectItemClickHandle>();
            clickHandle.clicked = true;
        }
    }

    Sprite GetIconSprite(string sortName, int index) {
        string path = "UI/decoration/icon/";
        // For example, sortName "fruit" with index 2 gives "UI/decoration/icon/fruit/fruit2".
        path = path + sortName + "/" + sortName + index;
        if (string.IsNullOrEmpty (path)) {
            return null;
        }
        // Resources.Load returns null when nothing exists at the path, and that ends the ShowItems
        // loop.
        return Resources.Load<Sprite> (path);
    }

    void showNormalDecoration(string pSortName, int pItemIndex) {
        GameObject tool = this.transform.Find("Tool/Decorations/" + pSortName).gameObject;
        // A fresh clone is made on every pick, so repeated picks stack extra decorations on top of
        // each other.
        GameObject go = GameObject.Instantiate<GameObject>(tool);

        string toolUrl = tool.GetComponent<DynamicAsset>().url;
        string[] urlSplits = toolUrl.Split('/');

        string tempUrl = string.Empty;
        // Keeps every URL segment except the file name and then appends "{sortName}{index}.png".
        // For example, "a/b/x.png" with fruit and 3 becomes "a/b/fruit3.png".
        for (int i = 0; i < urlSplits.Length - 1; i++) {
            tempUrl += urlSplits[i] + "/";
        }
        tempUrl += pSortName + pItemIndex + ".png";

        go.GetComponent<DynamicAsset>().autoLoad = true;
        go.GetComponent<DynamicAsset>().url = tempUrl;
        go.GetComponent<DynamicAsset>().LoadSprite();

        go.transform.parent = tool.transform.parent;
        go.transform.position = tool.transform.position;
        go.SetActive(true);
    }

    void showCoating(string pSortName, int pItemIndex) {
        GameObject tool = this.transform.Find("Tool/Decorations/" + pSortName).gameObject;
        // Coating changes the template itself instead of cloning it, so a new coating replaces the
        // old one rather than adding another.
        GameObject go = tool;

        string toolUrl = tool.GetComponent<DynamicAsset>().url;
        string[] urlSplits = toolUrl.Split('/');

        string tempUrl = string.Empty;
        for (int i = 0; i < urlSplits.Length - 1; i++) {
            tempUrl += urlSplits[i] + "/";
        }

        tempUrl += pSortName + pItemIndex + ".png";
        go.GetComponent<DynamicAsset>().autoLoad = true;
        go.GetComponent<DynamicAsset>().url = tempUrl;
        go.GetComponent<DynamicAsset>().LoadSprite();

        go.transform.parent = tool.transform.parent;
        go.transform.position = tool.transform.position;
        go.SetActive(true);
    }

    void showDecoration(string pSortName, int pItemIndex) {
        Debug.Log("showDecoration: " + pSortName + pItemIndex);
        // Any pick, in any category, makes the next button available.
        this.showNextButton();
        switch (pSortName) {
            case "icing":
                this.showNormalDecoration(pSortName, pItemIndex);
                break;
            case "syrup":
                this.showNormalDecoration(pSortName, pItemIndex);
                break;
            case "candy":
                this.showNormalDecoration(pSortName, pItemIndex);
                break;
            case "fruit":
                this.showNormalDecoration(pSortName, pItemIndex);
                break;                        
            case "sprinkles":
                // Sprinkles are drawn by the player, so picking one only selects which sprinkle
                // DrawSprinkle draws next.
                this.drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = itemIndex;
                break;
            case "coating":
                this.showCoating(pSortName, pItemIndex);
                break;
            default:
                this.showNormalDecoration(pSortName, pItemIndex);
                break;
        }
    }

    void nextButtonClick() {
        // Targets are cleared before each capture so the base image holds only the ice and the
        // decoration image holds only chocolate and decorations.
        decorationCapture.ClearAllCaptureTarget();
        decorationCapture.AddCaptureTarget(iceBase);

        decorationCapture.outPutSprite = nextStepBaseDisplay;
        decorationCapture.outPutPainter = eatStepBasePainter;
        decorationCapture.Capture();

        decorationCapture.ClearAllCaptureTarget();
        decorationCapture.AddCaptureTarget(chocolateBase);
        decorationCapture.AddCaptureTarget(decorationBase);

        decorationCapture.outPutSprite = nextStepDecorationDisplay;
        decorationCapture.outPutPainter = eatStepDecorationPainter;
        decorationCapture.Capture();

        decorationCapture.ClearAllCaptureTarget();

        // Deactivates this step and activates the sibling "StepEat", whose painters now hold the
        // captured images.
        goStep("Eat");
    }

}

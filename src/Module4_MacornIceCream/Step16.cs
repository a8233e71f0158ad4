/*
 * Runs a decoration step: a horizontal bar lists icons for the chosen category, and clicking an
 * icon that is fully visible and unlocked places that decoration on the treat. Start colors the
 * bowl from the parent's mix color, fills the bar with syrup items and hooks the next button.
 * ShowItems builds one clone per icon found in Resources and routes each click to OnClickItem,
 * which passes a one-based item index to showDecoration. The next button renders four layers
 * through one shared ScreenCaptureRect into sprites and painters for the eat step, then moves to
 * it.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Module4_MacornIceCream
{
    public class Step16 : StepBase
    {
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;

        public Transform drawSprinkles;
        public ScreenCaptureRect decorationCapture;

        [Space]
        public SpriteRenderer nextStepBaseDisplay;
        public SpriteRenderer nextStepDecorationDisplay;
        public SpriteRenderer nextStepBoxDisplay;
        public SpriteRenderer nextStepBoxBackDisplay;

        [Space]
        public RenderTexturePainter eatStepBasePainter;
        public RenderTexturePainter eatStepDecorationPainter;
        public RenderTexturePainter eatStepBoxPainter;
        public RenderTexturePainter eatStepBoxBackPainter;

        [Space]
        public Transform foodBase;
        public Transform decorationBase;
        public Transform boxbase;
        public Transform boxback;

        /// <summary>
        /// Filling picture number; only values above zero replace the bowl filling in InitMix.
        /// </summary>
        public int mixIndex;
        /// <summary>
        /// Roll color number used in the bowl image paths; stays 5 unless the parent
        /// MacaronIceCreamSandwich holds a value above zero.
        /// </summary>
        private int mixColorIndex = 5;

        /// <summary>
        /// Lower-cased category from the last ShowItems call, used both for icon paths and for the
        /// case names in showDecoration.
        /// </summary>
        private string sortName;
        /// <summary>
        /// One-based number of the last accepted item (child name plus one), matching the icon and
        /// decoration file numbering.
        /// </summary>
        private int itemIndex;
        private RectTransform selectedItem;

        // Use this for initialization
        void Start()
        {
            base.Start();

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Selection bar move in.mp3"));
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Time to decorate.mp3"));

            // Stored in a static field, so the drag area is shared by all DragAndScale users.
            DragAndScale.dragRect = transform.Find("Canvas/DragRect").GetComponent<RectTransform>();

            // Zero or a negative index keeps the default roll color of 5.
            int indexSelected = GetComponentInParent<MacaronIceCreamSandwich>().mixColorIndex;
            if(indexSelected > 0){
                mixColorIndex = indexSelected;
            }
            // After a 0.1 s delay, both bowl halves point at the chosen roll, e.g. mixColorIndex 3
            // gives roll3_2.png for the bottom and roll3_1.png for the top.
            ScheduleManager.Schedule(() =>
            {
                transform.Find("Tool/LittleBowl/Bottom").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step6/roll" + mixColorIndex + "_2.png";
                transform.Find("Tool/LittleBowl/Up").GetComponent<DynamicAsset>().url = "macorn_ice_cream/step6/roll" + mixColorIndex + "_1.png";
            }, 0.1f, false, 1);

			InitMix ();

            // Opens on the Syrup category; ShowItems lower-cases it to "syrup" for paths and the
            // showDecoration switch.
            ShowItems("Syrup");
            ScrollItems();

            _nextButtonClick += nextButtonClick;
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void InitMix(){
			if (mixIndex > 0) {
				transform.Find ("Tool/LittleBowl/Filling").GetComponent<DynamicAsset> ().url = "macorn_ice_cream/step6/filling/" + mixIndex + ".png";
			}
		}

        /// <summary>
        /// Toggle-group handler; it also fires when a toggle turns off, so only the toggle turning
        /// on rebuilds the bar, and its GameObject name is taken as the category.
        /// </summary>
        public void OnSortToggle(Toggle toggle)
        {
            if (!toggle.isOn) return;
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
            ShowItems(toggle.gameObject.name);
            ScrollItems();

            // Each category change resets the sprinkle choice to 0.
            drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = 0;
        }

        private void ScrollItems()
        {
            ScheduleManager.Schedule(() =>
            {
                // Scrolls the bar back to its left end over 1.5 s after the shared delay, so a
                // rebuilt list starts at its first item.
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE, false, 1);
        }

        /// <summary>
        /// Maps the capitalized toggle name to the item type read by the lock and rights checks;
        /// any other name leaves the previous type in place.
        /// </summary>
        private void SetItemType(string pSortName)
        {
            switch (pSortName)
            {
                case "Syrup":
                    GameData.instance.itemType = ItemType.eMacaronDecoSyrup;
                    break;
                case "Sprinkles":
                    GameData.instance.itemType = ItemType.eMacaronDecoSprinkles;
                    break;
                case "Box":
                    GameData.instance.itemType = ItemType.eMacaronDecoBox;
                    break;
                default:
                    break;
            }
        }

        private void ShowItems(string pSortName)
        {
            SetItemType(pSortName);

            sortName = pSortName.ToLower();
            Debug.Log("sortName: " + sortName);

            // Old items are removed first so switching categories never mixes lists.
            UIManager.DestroyChildren(itemsParent);
            int index = 1; int item = 0; int itemPacket = 0;
            // Loads icons 1, 2, 3, … and stops at the first missing one, so a gap in the numbering
            // hides every later icon.
            while (true)
            {
                Sprite iconSprite = GetIconSprite(sortName, index);
                if (iconSprite != null)
                {
                    GameObject itemGo = GameObject.Instantiate(scrollItem.gameObject);
                    Transform itemTf = itemGo.transform;
                    itemTf.SetParent(itemsParent);
                    itemTf.localScale = Vector3.one;
                    // The zero-based position is kept in the name because OnClickItem parses it
                    // back with int.Parse; renaming items breaks clicks.
                    itemGo.name = item.ToString();
                    itemGo.SetActive(true);

                    Image icon = itemTf.Find("Icon").GetComponentInChildren<Image>();
                    icon.sprite = iconSprite;

                    ScrollRectItemClickHandle clickHandle = itemGo.transform.GetComponent<ScrollRectItemClickHandle>();
                    if (clickHandle == null)
                    {
                        clickHandle = itemGo.AddComponent<ScrollRectItemClickHandle>();
                    }
                    Transform shopCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
                    clickHandle.popCanvas = shopCanvas.transform;
                    clickHandle.onClickItem = OnClickItem;
                    // Lock state is keyed on the current item type and the zero-based item number,
                    // which always equals the name.
                    clickHandle.InitLock(GameData.instance.itemType, itemPacket, true, LockType.eVideoLock);

                    index++;
                    item++;
                    itemPacket++;
                }
                else
                {
                    break;
                }
            }

            GridLayoutGroup gridGroup = itemsParent.GetComponent<GridLayoutGroup>();
            RectTransform itemsParentTf = itemsParent.GetComponent<RectTransform>();
            // Width fits the items exactly, e.g. 4 items with cell 200, spacing 20 and padding 10
            // and 10 give 4×220+20 = 900; with no icons only the padding remains.
            itemsParentTf.sizeDelta = new Vector2(item * (gridGroup.cellSize.x + gridGroup.spacing.x) + gridGroup.padding.left + gridGroup.padding.right, gridGroup.cellSize.y);
            // Pivot and anchors at the left middle make the list grow to the right from a fixed
            // left edge.
            itemsParentTf.pivot = new Vector2(0, 0.5f);
            itemsParentTf.anchorMin = itemsParentTf.pivot;
            itemsParentTf.anchorMax = itemsParentTf.pivot;
        }

        //判断子元素是否在父元素中完全显示
        private bool FullVisible(Transform subRect, Transform rect)
        {
            bool result = false;
            Vector3[] v1 = new Vector3[4];
            Vector3[] v2 = new Vector3[4];
            subRect.GetComponent<RectTransform>().GetWorldCorners(v1);
            rect.GetComponent<RectTransform>().GetWorldCorners(v2);
            // Corner 0 is bottom-left and corner 2 top-right; only x is compared, with 5 world
            // units of slack per side, so an item partly scrolled out counts as not visible.
            if (v1[0].x > v2[0].x - 5 && v1[2].x < v2[2].x + 5)
                result = true;

            return result;
        }

        private void OnClickItem(Transform clickedItem)
        {
            Transform lastClickItem = null;

            int childCount = itemsParent.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Transform item = itemsParent.GetChild(i);
                lastClickItem = item;
            }

            // Item "0" becomes itemIndex 1, so the first icon picks decoration number 1.
            int itemPos = int.Parse(clickedItem.name);
            int itemId = itemPos;
            // A pick is applied only when the item is fully inside the scroll view and the rights
            // check passes; otherwise the handle's clicked flag is set and nothing is placed.
            if (FullVisible(clickedItem, scrollRect) && IapManager.instance.CheckRights(GameData.instance.itemType, itemId))
            {
                selectedItem = clickedItem.GetComponent<RectTransform>();
                itemIndex = itemPos + 1;
                showDecoration(sortName, itemIndex);

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3"));
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10));
            }
            else
            {
                ScrollRectItemClickHandle h = clickedItem.GetComponent<ScrollRectItemClickHandle>();
                h.clicked = true;
            }
        }

        private Sprite GetIconSprite(string sortName, int index)
        {
            string iconPath = "UI/decoration/icon/";

            // Builds a Resources path such as UI/decoration/icon/syrup/syrup2; Resources.Load
            // returns null when no sprite exists, which ends the ShowItems loop.
            iconPath = iconPath + sortName + "/" + sortName + index;

            if (string.IsNullOrEmpty(iconPath))
            {
                return null;
            }

            return Resources.Load<Sprite>(iconPath);
        }

        /// <summary>
        /// Clones the hidden template under Tool/Decoration/&lt;category&gt; and keeps its URL
        /// folder while swapping the file name, e.g. template url a/b/syrup1.png with item 3
        /// becomes a/b/syrup3.png. Every accepted click adds another copy; earlier ones stay.
        /// </summary>
        private void showNormalDecoration(string pSortName, int pItemIndex)
        {
            GameObject template = transform.Find("Tool/Decoration/" + pSortName).gameObject;
            GameObject decoration = GameObject.Instantiate(template);
            string url = template.GetComponent<DynamicAsset>().url;
            string[] urlSplit = url.Split(new string[] { "/" }, System.StringSplitOptions.None);
            string newUrl = string.Empty;
            for (int i = 0; i < urlSplit.Length - 1; i++)
            {
                newUrl = newUrl + urlSplit[i] + "/";
            }
            newUrl = newUrl + pSortName + pItemIndex + ".png";
            decoration.GetComponent<DynamicAsset>().autoLoad = true;
            decoration.GetComponent<DynamicAsset>().url = newUrl;
            decoration.GetComponent<DynamicAsset>().LoadSprite();
            // The copy takes the template's parent and world position, so it lands where the
            // template sits.
            decoration.transform.parent = template.transform.parent;
            decoration.transform.position = template.transform.position;
            decoration.SetActive(true);
        }

        /// <summary>
        /// Unlike normal decorations, the box is changed in place, so only the latest box choice
        /// shows.
        /// </summary>
        private void showBox(string pSortName, int pItemIndex)
        {
            GameObject box = transform.Find("Tool/" + pSortName).gameObject;
            string url = box.GetComponent<DynamicAsset>().url;
            string[] urlSplit = url.Split(new string[] { "/" }, System.StringSplitOptions.None);
            string newUrl = string.Empty;
            for (int i = 0; i < urlSplit.Length - 1; i++)
            {
                newUrl = newUrl + urlSplit[i] + "/";
            }
            newUrl = newUrl + pSortName + pItemIndex + ".png";
            box.GetComponent<DynamicAsset>().autoLoad = true;
            box.GetComponent<DynamicAsset>().url = newUrl;
            box.GetComponent<DynamicAsset>().LoadSprite();
            box.SetActive(true);
        }

        /// <summary>
        /// Any accepted pick shows the next button; sprinkles only set DrawSprinkle's displayIndex,
        /// the box swaps its image, and every other category, including unknown ones, clones a
        /// template.
        /// </summary>
        private void showDecoration(string pSortName, int pItemIndex)
        {
            Debug.Log("showDecoration: " + pSortName + pItemIndex);

            showNextButton();

            switch (pSortName)
            {
                case "icing":
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
                case "syrup":
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
                case "candy":
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
                case "fruit":
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
                case "sprinkles":
                    // Reads the itemIndex field, which OnClickItem sets to the same value as
                    // pItemIndex just before this call.
                    drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = itemIndex;
                    break;
                case "coating":
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
                case "box":
                    showBox(pSortName, pItemIndex);
                    break;
                default:
                    showNormalDecoration(pSortName, pItemIndex);
                    break;
            }
        }

        /// <summary>
        /// One capturer is reused for four layers; clearing targets before each capture keeps every
        /// output image to a single layer, and outputs must be set before Capture.
        /// </summary>
        private void nextButtonClick()
        {
            decorationCapture.ClearAllCaptureTarget();
            decorationCapture.AddCaptureTarget(foodBase);
            decorationCapture.outPutSprite = nextStepBaseDisplay;
            decorationCapture.outPutPainter = eatStepBasePainter;
            decorationCapture.Capture();

            decorationCapture.ClearAllCaptureTarget();
            decorationCapture.AddCaptureTarget(decorationBase);
            decorationCapture.outPutSprite = nextStepDecorationDisplay;
            decorationCapture.outPutPainter = eatStepDecorationPainter;
            decorationCapture.Capture();

            decorationCapture.ClearAllCaptureTarget();
            decorationCapture.AddCaptureTarget(boxbase);
            decorationCapture.outPutSprite = nextStepBoxDisplay;
            decorationCapture.outPutPainter = eatStepBoxPainter;
            decorationCapture.Capture();

            decorationCapture.ClearAllCaptureTarget();
            decorationCapture.AddCaptureTarget(boxback);
            decorationCapture.outPutSprite = nextStepBoxBackDisplay;
            decorationCapture.outPutPainter = eatStepBoxBackPainter;
            decorationCapture.Capture();
            decorationCapture.ClearAllCaptureTarget();

            // The step changes only after all four captures have been issued.
            goStep("Eat");
        }
    }
}

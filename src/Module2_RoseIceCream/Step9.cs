/*
 * Builds a decoration picker. ShowItems fills a horizontal list with icons loaded from Resources
 * for one category, stopping at the first missing index, and sizes the content to fit. ScrollItems
 * then scrolls the list to the left after a delay. A click applies the item only if it lies fully
 * inside the scroll view and the purchase manager grants the right; otherwise the item's handler
 * is marked as clicked. Sprinkles set DrawSprinkle's displayIndex; every other category clones a
 * template under "Tool/Cone/<category>" with a new image URL. Start opens "Icing", and the next
 * button goes to "Eat".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Module2_RoseIceCream
{
    public class Step9 : StepBase
    {
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;
        public Transform drawSprinkles;

        /// <summary>
        /// The lowercased category, shared by ShowItems, OnClickItem and showDecoration. It must
        /// match the switch cases in showDecoration.
        /// </summary>
        string sortName;
        /// <summary>
        /// The 1-based decoration number last applied, one more than the clicked item's name.
        /// </summary>
        int itemIndex;
        RectTransform selectedItem;

        void Start()
        {
            ShowItems("Icing");
            ScrollItems();

            _nextButtonClick += nextButtonClick;
        }

        void Update()
        {

        }

        /// <summary>
        /// A toggle fires both when it turns on and when it turns off. Only the newly selected one
        /// rebuilds the list. Resetting displayIndex to 0 clears the sprinkle choice whenever the
        /// category changes.
        /// </summary>
        public void OnSortToggle(Toggle toggle)
        {
            if (!toggle.isOn)
            {
                return;
            }
            ShowItems(toggle.gameObject.name);
            ScrollItems();
            drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = 0;
        }

        void ScrollItems()
        {
            ScheduleManager.Schedule(() =>
            {
                ScrollRectHelper.instance.ScrollToLeft(this.scrollRect.GetComponent<RectTransform>(), this.itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE);
        }

        /// <summary>
        /// Old items are destroyed before the rebuild. Icons are numbered from 1 but items from 0,
        /// so "icing1" becomes item "0".
        /// </summary>
        void ShowItems(string pSortName)
        {
            sortName = pSortName.ToLower();

            Debug.Log("sortName: " + sortName);
            UIManager.DestroyChildren(itemsParent);
            int idx = 1;
            int actualIdx = 0;
            int loopIdx = 1;
            // The loop ends at the first index with no sprite, so icons must be numbered without
            // gaps. If "icing3" is missing, "icing4" and later are never shown.
            while (true)
            {
                Sprite iconSprite = GetIconSprite(sortName, idx);
                if (iconSprite != null)
                {
                    GameObject item = GameObject.Instantiate(scrollItem.gameObject);
                    Transform newItem = item.transform;
                    newItem.SetParent(itemsParent);
                    newItem.localScale = Vector3.one;
                    item.name = actualIdx.ToString();
                    item.SetActive(true);
                    newItem.Find("Icon").GetComponentInChildren<Image>().sprite = iconSprite;
                    ScrollRectItemClickHandle clickHandle = item.transform.GetComponent<ScrollRectItemClickHandle>();
                    if (clickHandle == null)
                    {
                        clickHandle = item.AddComponent<ScrollRectItemClickHandle>();
                    }
                    Transform parentCanvasRoot = base.transform.parent.Find("Canvas/popupCanvas");

                    clickHandle.onClickItem = OnClickItem;
                    idx++;
                    actualIdx++;
                    loopIdx++;
                }
                else
                {
                    break;
                }
            }

            GridLayoutGroup grid = itemsParent.GetComponent<GridLayoutGroup>();
            RectTransform contentRect = itemsParent.GetComponent<RectTransform>();
            // Width is count times (cell + spacing) plus padding. Five items with cell 100,
            // spacing 10 and padding 20 + 20 give 590.
            contentRect.sizeDelta = new Vector2(actualIdx * (grid.cellSize.x + grid.spacing.x) + grid.padding.left + grid.padding.right, grid.cellSize.y);
            // Pivot and anchors sit at the left middle, so the content grows to the right from its
            // left edge.
            Vector2 pivot = new Vector2(0.0f, 0.5f);
            contentRect.pivot = pivot;
            contentRect.anchorMin = pivot;
            contentRect.anchorMax = pivot;
        }

        /// <summary>
        /// World corner 0 is bottom-left and corner 2 is top-right. Only the horizontal extent is
        /// compared, with 5 units of tolerance on each side.
        /// </summary>
        bool FullVisible(Transform subRect, Transform rect)
        {
            bool isFullVisible = false;
            Vector3[] subConers = new Vector3[4];
            Vector3[] conners = new Vector3[4];
            subRect.GetComponent<RectTransform>().GetWorldCorners(subConers);
            rect.GetComponent<RectTransform>().GetWorldCorners(conners);
            if (subConers[0].x > conners[0].x - 5.0f && subConers[2].x < conners[2].x + 5.0f)
            {
                isFullVisible = true;
            }
            return isFullVisible;
        }

        void OnClickItem(Transform clickedItem)
        {
            Transform child = null;
            int totalChildCount = itemsParent.childCount;
            for (int i = 0; i < totalChildCount; i++)
            {
                child = itemsParent.GetChild(i);
            }
            int idx = int.Parse(clickedItem.name);
            int itemIndex = idx;
            // Rights are checked with the 0-based name, while the decoration uses name + 1.
            // Clicking item "2" checks right 2 and shows decoration 3.
            if (FullVisible(clickedItem, scrollRect) && IapManager.instance.CheckRights(GameData.instance.itemType, itemIndex))
            {
                selectedItem = clickedItem.GetComponent<RectTransform>();
                this.itemIndex = idx + 1;
                showDecoration(sortName, this.itemIndex);

            }
            else
            {
                ScrollRectItemClickHandle clickHandle = clickedItem.GetComponent<ScrollRectItemClickHandle>();
                clickHandle.clicked = true;
            }
        }

        /// <summary>
        /// Builds a path such as "UI/decoration/icon/icing/icing1". Resources.Load returns null
        /// when no sprite exists there, which ends the ShowItems loop.
        /// </summary>
        Sprite GetIconSprite(string sortName, int index)
        {
            string iconName = "UI/decoration/icon/";
            iconName += sortName + "/" + sortName + index;
            if (string.IsNullOrEmpty(iconName))
            {
                return null;
            }
            return Resources.Load<Sprite>(iconName);
        }

        /// <summary>
        /// Keeps the template URL's folders and replaces the file name: "a/b/icing.png" with item 3
        /// becomes "a/b/icing3.png". Each call adds a new copy, and earlier copies are not removed.
        /// </summary>
        void showNormalDecoration(string pSortName, int pItemIndex)
        {
            var g = this.transform.Find("Tool/Cone/" + pSortName).gameObject;
            GameObject decor = GameObject.Instantiate(g);

            string url = g.GetComponent<DynamicAsset>().url;
            string[] separator = { "/" };
            string[] urlArray = url.Split(separator, System.StringSplitOptions.None);
            string newUrl = string.Empty;
            
            for (int i = 0; i < urlArray.Length - 1; i++)
            {
                newUrl = newUrl + urlArray[i] + "/";
            }
            newUrl = newUrl + pSortName + pItemIndex + ".png";
            decor.GetComponent<DynamicAsset>().autoLoad = true;
            decor.GetComponent<DynamicAsset>().url = newUrl;
            decor.GetComponent<DynamicAsset>().LoadSprite();
            // The copy is placed under the template's parent at the template's world position.
            decor.transform.parent = g.transform.parent;
            decor.transform.position = g.transform.position;
            decor.SetActive(true);
        }

        void showDecoration(string pSortName, int pItemIndex)
        {
            Debug.Log("showDecoration: " + pSortName + pItemIndex);
            // The next button appears as soon as the first decoration is applied.
            showNextButton();
            switch (pSortName)
            {
                case "icing":
                    {
                        showNormalDecoration(pSortName, pItemIndex);
                        break;
                    }
                case "syrup":
                    {
                        showNormalDecoration(pSortName, pItemIndex);
                        break;
                    }
                case "candy":
                    {
                        showNormalDecoration(pSortName, pItemIndex);
                        break;
                    }
                case "fruit":
                    {
                        showNormalDecoration(pSortName, pItemIndex);
                        break;
                    }
                case "sprinkles":
                    {
                        // Reads the field itemIndex, which OnClickItem has just set to the same
                        // value as pItemIndex.
                        drawSprinkles.GetComponent<DrawSprinkle>().displayIndex = itemIndex;
                        break;
                    }
                case "coating":
                    {
                        showNormalDecoration(pSortName, pItemIndex);
                        break;
                    }
                default:
                    {
                        showNormalDecoration(pSortName, pItemIndex);
                        break;
                    }
            }
        }

        void nextButtonClick()
        {
            goStep("Eat");
        }
    }
}

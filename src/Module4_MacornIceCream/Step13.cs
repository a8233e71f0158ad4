/*
 * Fills a horizontal scroll list with filling choices and lets the player pick one to pass on to
 * step 14. ShowItems loads numbered icon sprites until one is missing and clones a template item
 * for each. It names each clone with its zero-based position and sizes the content to fit. A click
 * is accepted only when the item lies inside the visible scroll area and IapManager grants the
 * right for that position. The accepted item is remembered, and its name plus one becomes Step14's
 * mixIndex when the next button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Module4_MacornIceCream
{
    public class Step13 : StepBase {
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;

        private string sortName;
        /// <summary>
        /// One-based number of the last accepted item, set in OnClickItem.
        /// </summary>
        private int itemIndex;

        private RectTransform selectedItem;

        void Start()
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3"), 1, 0);
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Now. Let's make the macaron sandwich filling.mp3"), 1, 0);

            ShowItems("Icing");
            ScrollItems();

            _nextButtonClick += nextButtonClick;
        }

        // Update is called once per frame
        void Update () {
            
        }

        void ScrollItems()
        {
            ScheduleManager.Schedule(() =>
            {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>(), 1.5f);
            }, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE);
        }

        void ShowItems(string pSortName)
        {
            sortName = "ice_cream";

            //移除所有旧选项
            Debug.Log("sortName: " + sortName);
            // Clears earlier clones so a repeated call does not duplicate the list.
            UIManager.DestroyChildren(itemsParent);

            // index is the one-based resource number, i is the zero-based child name and item
            // count, and j is the lock slot. They advance together.
            int index = 1;
            int i = 0;
            int j = 0;
            while (true)
            {
                // The loop ends at the first number with no sprite, so the icons must be numbered
                // from 1 without gaps. If icon 1 is missing, i stays 0 and the content is sized to
                // its padding only.
                Sprite iconSprite = GetIconSprite(sortName, index);
                if (iconSprite != null)
                {
                    //克隆显示
                    GameObject childObject = Instantiate(scrollItem.gameObject);

                    Transform childTransform = childObject.transform;
                    childTransform.SetParent(itemsParent);
                    childTransform.localScale = Vector3.one;
                    //赋值 位置/名字
                    childObject.name = i.ToString();
                    childObject.SetActive(true);

                    Transform childIcon = childTransform.Find("Icon");
                    childIcon.GetComponentInChildren<Image>().sprite = iconSprite;

                    // Reuses a handler already on the template, otherwise adds one.
                    ScrollRectItemClickHandle scrollRectItemClick = childObject.transform.GetComponent<ScrollRectItemClickHandle>();
                    if (scrollRectItemClick == null)
                    {
                        scrollRectItemClick = childObject.AddComponent<ScrollRectItemClickHandle>();
                    }
                    // The pop-up canvas is found by its scene path for every item, so the scene
                    // needs an object at Canvas/ShopCanvas.
                    Transform mPopLayer = GameObject.Find("Canvas/ShopCanvas").transform;
                    scrollRectItemClick.popCanvas = mPopLayer.transform;
                    scrollRectItemClick.onClickItem = OnClickItem;

                    scrollRectItemClick.OnUnlock = OnUnlock;
                    // The lock slot matches the child's position, the same number OnClickItem
                    // checks with CheckRights.
                    scrollRectItemClick.InitLock(ItemType.eMacaronFoodIcecream, j, false, LockType.eVideoLock);

                    index++; i++; j++;
                }
                else
                {
                    break;
                }
            }

            GridLayoutGroup gridLayoutGroup = itemsParent.GetComponent<GridLayoutGroup>();
            RectTransform itemsParentRect = itemsParent.GetComponent<RectTransform>();
            // Width is (cell + spacing) per item plus padding. For example, 5 cells of 200 with
            // spacing 20 and padding 10 + 10 give 1120.
            itemsParentRect.sizeDelta = new Vector2((gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x) * i
                + gridLayoutGroup.padding.left + gridLayoutGroup.padding.right, gridLayoutGroup.cellSize.y);

            //将viewPort的锚点设置到左边的中间
            Vector2 pivotVector2;
            pivotVector2.x = 0f;
            pivotVector2.y = 0.5f;
            // A left-middle pivot and anchor make extra width grow to the right, so the list
            // starts at the scroll view's left edge.
            itemsParentRect.pivot = pivotVector2;
            itemsParentRect.anchorMin = pivotVector2;
            itemsParentRect.anchorMax = pivotVector2;
        }

        //子物体是否完全在父亲的里面
        bool FullVisible(Transform subRect, Transform rect)
        {
            bool isFullVisible = false;

            Vector3[] v1 = new Vector3[4];
            Vector3[] v2 = new Vector3[4];

            // GetWorldCorners fills bottom-left at 0 and top-right at 2, so the test below
            // compares left and right edges only, with 5 units of slack on each side.
            subRect.GetComponent<RectTransform>().GetWorldCorners(v1);
            rect.GetComponent<RectTransform>().GetWorldCorners(v2);

            //两个矩形的四个角进行比较
            if (v1[0].x > v2[0].x - 5 && v1[2].x < v2[2].x + 5)
            {
                isFullVisible = true;
            }

            return isFullVisible;
        }

        void OnUnlock(GameObject go)
        {
            go.transform.Find("Background/Checkmark").gameObject.SetActive(true);
        }

        void OnClickItem(Transform clickedItem)
        {
            Transform child = null;
            int childCount = itemsParent.childCount;
            for (int i = 0; i < childCount; i++)
            {
                child = itemsParent.GetChild(i);
            }

            //所选picture的Index赋值给ItemIndex
            int _itemIndex = int.Parse(clickedItem.name);

            int curItemIndex = _itemIndex;

            // Both checks use the zero-based position from the item's name. A partly scrolled-out
            // item is rejected even when unlocked.
            if (FullVisible(clickedItem, scrollRect) && IapManager.instance.CheckRights(ItemType.eMacaronFoodIcecream, curItemIndex))
            {
                selectedItem = clickedItem.GetComponent<RectTransform>();
                // Stored one-based, matching the icon resource numbering.
                this.itemIndex = _itemIndex + 1;

                showNextButton();
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10), 1, 0);
            }
            else
            {
                hideNextButton();
                // The rejection path clears the checkmark and marks the handler as clicked.
                clickedItem.Find("Background/Checkmark").gameObject.SetActive(false);

                var sr = clickedItem.GetComponent<ScrollRectItemClickHandle>();
                sr.clicked = true;
            }
        }

        Sprite GetIconSprite(string sortName, int index)
        {
            string iconPath = "UI/macorn_ice_cream/step6/ice_cream/";
            iconPath = iconPath + sortName + index;
            if (string.IsNullOrEmpty(iconPath)) { return null; }

            // Resources.Load returns null when no sprite exists at the path, and that ends the
            // loop in ShowItems.
            return Resources.Load<Sprite>(iconPath);
        }

        void nextButtonClick()
        {
            GameObject step14Go = goStep(14).gameObject;
            Step14 step14 = step14Go.GetComponent<Step14>();
            // Relies on selectedItem being set, which happens only on the accepted branch that
            // also shows the next button. The +1 turns the zero-based name into the icon number.
            step14.mixIndex = int.Parse(selectedItem.name) + 1;
        }
    }
}

/*
 * Builds the cup picker: it loads cup sprites from Resources in order until one is missing, makes
 * a lockable scroll item for each, sizes the grid to fit and scrolls the strip to the left. A
 * click selects a cup only if the cup is fully inside the viewport and IapManager grants the
 * right, and that shows the next button. The next button then passes the chosen cup's sprite path
 * to the parent UnicornSundaeIceCream and to Step2.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Module1_UnicornIceCream
{
    public class Step1 : StepBase
    {
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;

        private string sortName;//分类（哪个按钮点进来）
        /// <summary>
        /// Stored as clicked index plus one; nextButtonClick subtracts one to rebuild the path.
        /// </summary>
        private int itemIndex; //itemsParent的第几个物品被选中
        private RectTransform selectedItem;//被选中的物品（哪个杯子被选中了）


        // Use this for initialization
        void Start() {
            // StepBase's own Start runs first, so base setup happens before the items are built.
            base.Start();
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3", true), 1, 0);
            //写死的
            ShowItems("cup");
            ScrollItems();

            // nextButtonClick runs when the step's next button fires.
            _nextButtonClick += nextButtonClick;
        }

        // Update is called once per frame
        void Update() {

        }

        //初始时滑动到最左边
        void ScrollItems() {
            // Scrolls the item strip to its left edge, passing 1.5 to the helper and the play scene's
            // scroll delay (none) as the schedule delay.
            UnityEngine.Events.UnityAction action = () =>
            {
                ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(),
                    itemsParent.GetComponent<RectTransform>(), 1.5f);
            };
            ScheduleManager.Schedule(action, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE);
        }

        //选择物品
        void ShowItems(string pSortName) {
            //写死的 
            sortName = "cup";
            Debug.Log("sortName: " + sortName);
            // Clears old items, then loads cup0, cup1 and so on until Resources.Load returns null;
            // the first gap ends the list, so cup0, cup1 and cup3 give only two items.
            UIManager.DestroyChildren(itemsParent);
            int i = 0;
            int itemCount = 0;
            int iconCount = 0;
            while (true)
            {
                string iconPath = GetIconPath(sortName, i);
                Sprite icon = Resources.Load<Sprite>(iconPath);
                if (icon != null)
                {
                    GameObject tempGo = Instantiate(scrollItem.gameObject);
                    Transform tempGoTrans = tempGo.transform;
                    tempGoTrans.SetParent(itemsParent);
                    tempGoTrans.localScale = Vector3.one;
                    // The item's name is its zero-based index; OnClickItem reads it back with
                    // int.Parse.
                    tempGo.name = itemCount.ToString();
                    tempGo.SetActive(true);
                    tempGoTrans.Find("Icon").GetComponentInChildren<Image>().sprite = icon;

                    var ct = tempGo.transform.GetComponent<ScrollRectItemClickHandle>();
                    if (ct == null)
                    {
                        ct = tempGo.AddComponent<ScrollRectItemClickHandle>();
                    }
                    var popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
                    ct.popCanvas = popCanvas.transform;
                    ct.onClickItem = OnClickItem;
                    ct.OnUnlock = OnUnlock;
                    // The lock index is the same zero-based index that CheckRights tests on click.
                    ct.InitLock(ItemType.eUnicornDecoCup, iconCount,true, LockType.eVideoLock);

                    i++;
                    itemCount++;
                    iconCount++;
                }
                else
                {
                    break;
                }
            }

            //找到滚轮下的滚动物品 并设置其宽度
            GridLayoutGroup gridLayout = itemsParent.GetComponent<GridLayoutGroup>();
            RectTransform itemsParentRect = itemsParent.GetComponent<RectTransform>();
            // Width is count times (cell + spacing) plus left and right padding; e.g. 5 items,
            // cell 200, spacing 20, padding 10 and 10 give 1120.
            itemsParentRect.sizeDelta = new Vector2(itemCount * (gridLayout.cellSize.x + gridLayout.spacing.x) + gridLayout.padding.left + gridLayout.padding.right, gridLayout.cellSize.y);

            Vector2 layoutPivot;
            layoutPivot.x = 0;
            layoutPivot.y = 0.5f;
            // Pivot and anchors at left-middle make the strip grow rightward from the viewport's
            // left edge.
            itemsParentRect.pivot = layoutPivot;
            itemsParentRect.anchorMin = layoutPivot;
            itemsParentRect.anchorMax = layoutPivot;


        }

        /// <summary>
        /// Checks only x in world space: the item's left edge must be past the viewport's left
        /// minus 5 and its right edge before the viewport's right plus 5, so an item cut off by
        /// more than 5 units counts as not visible.
        /// </summary>
        private bool FullVisible(Transform subRect, Transform rect)
        {
            bool fullVisible = false;
            Vector3[] subCorners = new Vector3[4];

            Vector3[] corners = new Vector3[4];
            subRect.GetComponent<RectTransform>().GetWorldCorners(subCorners);
            rect.GetComponent<RectTransform>().GetWorldCorners(corners);
            if (subCorners[0].x > corners[0].x - 5f && subCorners[2].x < corners[2].x + 5f)
            {
                fullVisible = true;
            }
            return fullVisible;
        }

        /// <summary>
        /// Shows the item's checkmark once it is unlocked.
        /// </summary>
        private void OnUnlock(GameObject go)
        {
            go.transform.Find("Background/Checkmark").gameObject.SetActive(true);
        }

        void OnClickItem(Transform clickedItem) {
            Transform lastItemTransform = null;
            int itemChildCount = itemsParent.childCount;
            for (int i = 0; i < itemChildCount; i++)
            {
                lastItemTransform = itemsParent.GetChild(i);
            }
            // Throws if the name is not an integer; ShowItems names every item so it is one.
            int clickedIndex = int.Parse(clickedItem.name);

                if (FullVisible(clickedItem, scrollRect) && IapManager.instance.CheckRights(ItemType.eUnicornDecoCup, clickedIndex))
                {
                    selectedItem = clickedItem.GetComponent<RectTransform>();
                    itemIndex = clickedIndex + 1;
                    showNextButton();
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Open glass cover.mp3", true), 1, 0);
                    string[] audioStrs =
                    {
                        "Great.mp3","Good job.mp3","Nice.mp3","Fabulous.mp3","Great choice.mp3",
                        "Kids Laughing 2.mp3","Kids Laughing3.mp3","Good.mp3"
                    };
                    AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath(audioStrs, true), 1, 0);
                }
                else
                {
                    // When the cup is partly hidden or not unlocked, the next button is hidden,
                    // the checkmark cleared and the handle marked clicked.
                    hideNextButton();
                    clickedItem.Find("Background/Checkmark").gameObject.SetActive(false);
                    var ct = clickedItem.GetComponent<ScrollRectItemClickHandle>();
                    ct.clicked = true;
                }
        }

        /// <summary>
        /// Loads the sprite at the same path GetIconPath builds.
        /// </summary>
        Sprite GetIconSprite(string sortName, int index) {
            //写死的
            string iconPath = "UI/UNICORN/1/";
            iconPath += sortName + index;
            if (string.IsNullOrEmpty(iconPath))
            {
                return null;
            }
            return Resources.Load<Sprite>(iconPath);
        }
        //获取路径地址
        string GetIconPath(string sortName, int index) {
            // Gives, e.g., UI/UNICORN/1/cup2 for sortName cup and index 2.
            string iconPath = "UI/UNICORN/1/";
            iconPath += sortName + index;
            if (string.IsNullOrEmpty(iconPath))
            {
                return null;
            }
            return iconPath;
        }

        /// <summary>
        /// Turns the 1-based itemIndex back into a path and gives it to the parent
        /// UnicornSundaeIceCream and to the Step2 on the object that goStep(2) returns.
        /// </summary>
        void nextButtonClick() {
            //图片路径 itemIndex从1开始
            string iconPath = GetIconPath(sortName, itemIndex - 1);
            GetComponentInParent<UnicornSundaeIceCream>().cupFilePath1 = iconPath;
            Debug.Log("cupFilePath: " + iconPath);

            goStep(2).GetComponent<Step2>().cupFilePath = iconPath;

        }

    }
}

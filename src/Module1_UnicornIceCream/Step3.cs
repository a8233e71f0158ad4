/*
 * Runs the mold-picking screen of the ice cream flow: it fills a horizontal strip with ten mold
 * icons, scrolls the strip into view, and records which mold the player chose. Comeout starts the
 * sequence on timers: the items are built after 0.5 s, and the scroll is queued after 1 s plus a
 * further configured delay. Each item's click handler calls OnClickItem, which uses the item's
 * numeric name to check visibility and purchase rights. A valid pick shows the next button, and
 * nextButtonClick stores the 1-based mold number on the parent UnicornSundaeIceCream, where Step4
 * and Step5 read it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Module1_UnicornIceCream
{
    public class Step3 : StepBase
    {
        public Transform scrollRect;
        public Transform scrollItem;
        public Transform itemsParent;

        /// <summary>
        /// Set by ShowItems but not read anywhere in this class.
        /// </summary>
        private string sortName;
        /// <summary>
        /// 1-based mold number (clicked index + 1), so it matches the icon file names and the
        /// "UNICORN/4/ice/{n}.png" paths Step4 builds; stays 0 until a valid pick.
        /// </summary>
        private int itemIndex;
        private RectTransform selectedItem;

        void Start()
        {
            base.Start();
        }

        protected override void Comeout()
        {
            base.Comeout();
            ScheduleManager.Schedule(() => {
                ShowItems("mold");
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slide the sight.mp3"));
            }, 0.5f);
            ScheduleManager.Schedule(() => {
                ScrollItems();
            }, 1f);
            _nextButtonClick += nextButtonClick;
        }

        protected override void ResetOriData(GameObject go)
        {
            base.ResetOriData(go);
        }

        void Update()
        {

        }

        /// <summary>
        /// The scroll is scheduled again inside a callback that is itself scheduled, so it starts 1
        /// s plus SCROLL_DELAY_TIME_IN_PLAY_SCENE after Comeout, once ShowItems has filled and
        /// sized the strip.
        /// </summary>
        private void ScrollItems()
        {
            ScheduleManager.Schedule (() => {
                ScrollRectHelper.instance.ScrollToLeft (scrollRect.GetComponent<RectTransform> (), itemsParent.GetComponent<RectTransform> (), 1.5f);
            }, ConstDefine.SCROLL_DELAY_TIME_IN_PLAY_SCENE);
        }

        private void ShowItems(string pSortName)
        {
            sortName = "cup";
            Debug.Log("sortName: " + sortName);
            // Clearing first keeps a repeat call from stacking a second set of items on top of the
            // old ones.
            UIManager.DestroyChildren(itemsParent);
            int index = 0;
            // GetIconPath returns a path for every j from 0 to 9, so all ten slots become items
            // and index ends at 10.
            for (int j = 0; j < 10; j++)
            {
                string iconFilePath = GetIconPath(j);
                if (iconFilePath != null)
                {
                    GameObject go = Instantiate(scrollItem.gameObject);
                    Transform goTransform = go.transform;
                    goTransform.SetParent(itemsParent);
                    goTransform.localScale = Vector3.one;

                    // The child's name is its position in the strip; OnClickItem parses it back
                    // with int.Parse to pick the rights slot and the mold number.
                    go.name = "" + index;
                    go.SetActive(true);

                    DynamicAsset iconAsset = go.transform.Find("Icon").GetComponent<DynamicAsset>();
                    iconAsset.url = iconFilePath;
                    iconAsset.LoadSprite();

                    ScrollRectItemClickHandle itemHandle = go.transform.GetComponent<ScrollRectItemClickHandle>();
                    if (itemHandle == null)
                    {
                        itemHandle = go.AddComponent<ScrollRectItemClickHandle>();
                    }
                    Transform popCanvas = GameObject.Find("Canvas/ShopCanvas").transform;
                    itemHandle.popCanvas = popCanvas;
                    itemHandle.onClickItem = OnClickItem;
                    itemHandle.OnUnlock = OnUnlock;
                    // The lock slot is j, the same number later checked through CheckRights with
                    // the parsed name, so the two stay in step only while every j yields an item.
                    itemHandle.InitLock(ItemType.eUnicornDecoMold, j, true, LockType.eVideoLock);

                    index++;
                }
            }
            GridLayoutGroup grid = itemsParent.GetComponent<GridLayoutGroup>();
            RectTransform itemsParentRectTransform = itemsParent.GetComponent<RectTransform>();
            // Width fits exactly the items created. For example, 10 items with a 200-wide cell, 20
            // spacing and 10 padding on each side give 10 × 220 + 20 = 2220.
            itemsParentRectTransform.sizeDelta = new Vector2(index * (grid.cellSize.x + grid.spacing.x) + grid.padding.left + grid.padding.right, grid.cellSize.y);
            Vector2 pivot;
            // A pivot and anchors at the left-middle make the strip grow rightward from its left
            // edge, which the scroll-to-left helper relies on.
            pivot.x = 0;
            pivot.y = 0.5f;
            itemsParentRectTransform.pivot = pivot;
            itemsParentRectTransform.anchorMin = pivot;
            itemsParentRectTransform.anchorMax = pivot;
        }

        /// <summary>
        /// Corner 0 of GetWorldCorners is bottom-left and corner 2 is top-right. Only the x range
        /// is compared, with 5 world units of slack on each side, so an item just clipped at an
        /// edge still counts as visible.
        /// </summary>
        private bool FullVisible(Transform subRect, Transform rect)
        {
            bool fullVisible = false;
            Vector3[] subRectWorldCorners = new Vector3[4];
            Vector3[] rectWorldCorners = new Vector3[4];
            subRect.GetComponent<RectTransform>().GetWorldCorners(subRectWorldCorners);
            rect.GetComponent<RectTransform>().GetWorldCorners(rectWorldCorners);
            if (subRectWorldCorners[0].x > rectWorldCorners[0].x - 5f && subRectWorldCorners[2].x < rectWorldCorners[2].x + 5f)
            {
                fullVisible = true;
            }
            return fullVisible;
        }

        private void OnUnlock(GameObject go)
        {
            go.transform.Find ("Background/Checkmark").gameObject.SetActive (true);
        }

        private void OnClickItem(Transform clickedItem)
        {
            Transform childTf = null;
            for (int i = 0, icnt = itemsParent.childCount; i < icnt; i++)
            {
                childTf = itemsParent.GetChild(i);
            }
            int index = int.Parse(clickedItem.name);
            int curIndex = index;
            // Both conditions must hold: a half-hidden item, or one without purchase rights, falls
            // to the else branch even if it was tapped.
            if (FullVisible(clickedItem, scrollRect) && IapManager.instance.CheckRights(ItemType.eUnicornDecoMold, curIndex))
            {
                selectedItem = clickedItem.GetComponent<RectTransform>();
                itemIndex = index + 1;
                showNextButton();

                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Slushy cup.mp3"));
                string[] voiceOvers = {"Great choice.mp3", "Wow you are very talented.mp3", "Great.mp3", "Sweet.mp3", "Nice.mp3", "Fabulous.mp3", "Good.mp3"};
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voiceOvers));
            }
            else
            {
                // A rejected tap clears the checkmark and sets the handler's clicked flag instead
                // of selecting the item.
                hideNextButton ();

                clickedItem.Find ("Background/Checkmark").gameObject.SetActive (false);

                ScrollRectItemClickHandle itemHandle = clickedItem.GetComponent<ScrollRectItemClickHandle>();
                itemHandle.clicked = true;
            }
        }

        private string GetIconPath(int index)
        {
            if (index >= 10) {
                return null;
            }
            string filePath = "UNICORN/3/";
            // Index 0 gives "UNICORN/3/1.png", so icon files are numbered from 1.
            filePath = filePath + (index + 1) + ".png";
            Debug.Log("filePath: " + filePath);
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            return filePath;
        }

        private void nextButtonClick()
        {
            // Writes into the parent so that later steps, which are separate components, can read
            // the choice.
            GetComponentInParent<UnicornSundaeIceCream> ().iceMoldIndex = itemIndex;
            goStep (4);
        }
    }
}

/*
 * Builds and navigates the store UI. On start it renders one list container for the root items and
 * one for each category under the scrollable container, all hidden. showCategory then activates
 * only the container for the chosen id, sets the header and resizes the scroll area to fit. Item
 * clicks and the back button move between categories, and back at the opening category hides the
 * store. destroyStore removes the containers so that the next showStore renders them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Store
{
    public class StoreGui : MonoBehaviour
    {

        [SerializeField]
        public StoreRenderer storeRenderrer;

        [SerializeField]
        public ItemRenderer itemRenderrer;

        [SerializeField]
        public Prefabs prefabs;
        public Layout layout = Layout.vertical;

        StoreManager sm;

        public MenuOperations menuOperations;

        /// <summary>
        /// Category shown when the store opens; pressing back while it is shown closes the store.
        /// </summary>
        public int categoryOnLoad;
        int actualCategory;
        RectTransform rootTr;

        bool rendered;

        // Use this for initialization
        void Start()
        {
            initGui();
        }

        public void initGui()
        {
            // sm and rootTr are set here, so showCategory and the other methods need initGui to
            // have run first.
            sm = StoreManager.Instance;
            storeRenderrer.back.onClick.AddListener(delegate () { actionBack(); });
            renderStore();
            showCategory(categoryOnLoad);
        }

        public void showRoot()
        {
            showCategory(0);
        }

        public void showCategory(int id)
        {
            // Ids of zero or below mean the root list.
            rootTr.gameObject.SetActive(id <= 0);
                
            // The header is the store name unless the loop below finds a category with this id.
            storeRenderrer.header.text = sm.storeName;

            foreach (KeyValuePair<int, Category> cat in sm.categories)
            {
                // Every category container is toggled, so only the one whose key matches, if any,
                // ends up active.
                cat.Value.UIChildrensRepresentation.gameObject.SetActive(cat.Key == id);
                if (cat.Key == id)
                {
                    storeRenderrer.header.text = cat.Value.name;
                }
            }
            actualCategory = id;

            rescaleContainer();
        }

        public void destroyStore()
        {
            if (rendered)
            {
                Destroy(rootTr.gameObject);
                foreach (KeyValuePair<int, Category> cat in sm.categories)
                {
                    Destroy(cat.Value.UIChildrensRepresentation.gameObject);
                }
                // sm and the categories stay, so a later showStore can render them again.
                rendered = false;
            }
        }

        public void renderStore()
        {
            // render root elements
            rootTr = (RectTransform)UnityEngine.Object.Instantiate(prefabs.listContainer).transform;
            rootTr.SetParent(storeRenderrer.scrollableContainer);
            rootTr.name = "root";
            rootTr.localScale = Vector3.one;
            rootTr.localPosition = Vector3.zero;
            Debug.Log("redneduju "+name+" with "+sm.root.Count);
            renderItems(sm.root, rootTr);

            //render other stuff
            foreach (KeyValuePair<int, Category> cat in sm.categories)
            {
                cat.Value.UIChildrensRepresentation = (RectTransform)UnityEngine.Object.Instantiate(prefabs.listContainer).transform;
                cat.Value.UIChildrensRepresentation.SetParent(storeRenderrer.scrollableContainer);
                cat.Value.UIChildrensRepresentation.name = cat.Value.name;
                cat.Value.UIChildrensRepresentation.localScale = Vector3.one;
                cat.Value.UIChildrensRepresentation.localPosition = Vector3.zero;
                renderItems(cat.Value.childrens, cat.Value.UIChildrensRepresentation);
            }
            rendered = true;
        }

        public void renderItems(List<Item> items, RectTransform root)
        {
            GuiData lastData = new GuiData();
            Vector2 usedSpace = Vector2.zero;

            foreach (Item item in items)
            {
                // The first item is placed at the container's origin, and each following one at
                // the world position of the previous item's next pointer.
                Vector3 pointer = lastData.nextPointer != null ? lastData.nextPointer.position : Vector3.zero;
                lastData = item.render(pointer, root, this);
                // The next pointer's offsets measure the space each item takes. Three items with
                // offsetMin.y -100 and offsetMax.x 0 add up to (0, 300), a vertical list 300 high.
                usedSpace.x += item.guiData.nextPointer.offsetMax.x;
                usedSpace.y -= item.guiData.nextPointer.offsetMin.y;
            }
            // The larger total picks the axis to size; an empty list gives (0, 0), counts as
            // horizontal and gets width 0.
            Layout layout = Mathf.Abs(usedSpace.y) > usedSpace.x ? Layout.vertical : Layout.horizontal;
            // resize scroll viewport

            root.sizeDelta = (layout == Layout.vertical) ? new Vector2(root.sizeDelta.x, usedSpace.y) : new Vector2(usedSpace.x, root.sizeDelta.y);
            // Every container starts hidden, and showCategory decides which one is visible.
            root.gameObject.SetActive(false);

        }

        public void showStore()
        {
            Debug.Log("zqq---Store---StoreGui");

            if (rendered)
            {
                showCategory(categoryOnLoad);
            }
            else
            {
                // Activating the object for the first time runs Start, which renders the store and
                // shows categoryOnLoad; after destroyStore, Start has run already, so it renders here.
                gameObject.SetActive(true);
                // sm stays null until initGui has run, so rendering here happens only when the
                // store was built before and then destroyed.
                if (sm != null) { renderStore(); showCategory(categoryOnLoad); }
            }

        }

        public void showStore(int category)
        {
            Debug.Log("zqq---Store---StoreGui--2");

            if (rendered)
            {
                // Storing the category makes back close the store there, and lets a first-time
                // Start open on it.
                categoryOnLoad = category;
                showCategory(category);

            }
            else
            {
                categoryOnLoad = category;
                gameObject.SetActive(true);
                if (sm != null) { renderStore(); showCategory(category); }

            }

        }
        public void hideStore()
        {
            menuOperations.playAnimReversed(GetComponent<Animation>());
        }

        public void rescaleContainer()
        {
            Vector2 max = Vector2.zero;
            // Takes the largest width and height among active direct children, which must be
            // RectTransforms for the foreach cast.
            foreach (RectTransform tr in storeRenderrer.scrollableContainer)
            {
                if (tr.gameObject.activeSelf)
                {
                    max.x = Mathf.Max(tr.sizeDelta.x, max.x);
                    max.y = Mathf.Max(tr.sizeDelta.y, max.y);
                }
            }

            storeRenderrer.scrollableContainer.sizeDelta = max;
            // Scrolling and its bar on each axis turn on only when the content exceeds the
            // viewport by more than 5 units; for example, height 600 against a 400 viewport gives
            // 595 > 400, so vertical scrolling turns on.
            bool rectY = (max.y) - 5 > storeRenderrer.scrollRect.GetComponent<RectTransform>().rect.height;
            storeRenderrer.scrollRect.vertical = rectY;
            storeRenderrer.verticalSc.gameObject.SetActive(rectY);
            bool rectX = (max.x) - 5 > storeRenderrer.scrollRect.GetComponent<RectTransform>().rect.width;

            Debug.Log("STORE: FOR vertical DATA " + max.y + " scroll rect is " + storeRenderrer.scrollRect.GetComponent<RectTransform>().rect.height);
            storeRenderrer.scrollRect.horizontal = rectX;
            storeRenderrer.horizonatlSc.gameObject.SetActive(rectX);
            // Resets the scroll position to the content's start after each change.
            storeRenderrer.scrollableContainer.anchoredPosition = Vector3.zero;

        }

        public void actionBack()
        {
            // Back closes the store at the root or at the category it opened on. Otherwise it goes
            // up one level, where a parent id of 0 means the root list.
            if (actualCategory <= 0 || actualCategory == categoryOnLoad)
            {
                hideStore();
            }
            else
            {
                showCategory(sm.getCategoryById(actualCategory).parent);
            }
        }

    }
}

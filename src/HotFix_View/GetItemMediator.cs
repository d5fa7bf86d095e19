/*
 * Displays a reward popup for the items queued in GetItemManager.Showlist. The constructor takes
 * that list, plays a sound and calls Show. Show builds one prefab instance per item once the
 * prefab has loaded, then starts a coroutine that pops the items in one after another. Show
 * consumes the queue by setting Showlist to null, after list_ has taken its own reference. Closing
 * runs GetItemManager's Callback when one is set and otherwise unloads GetItemScene. OnRemove
 * stops the pop-in coroutine if it has started.
 */
using AMF;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using DG.Tweening;
using HotFix_Common;

namespace HotFix_View
{
    public class GetItemMediator : Mediator
    {
        public new const string NAME = "GetItemMediator";
        private List<ItemShowDetail> list_;
        private GameObject _root;
        private List<GameObject> ItemViewList = new List<GameObject>();
        private Coroutine m_coroutine;

        public GetItemMediator(GameObject root) : base(NAME)
        {
            // _root holds the frmWindow child, not the object passed in, so every later lookup is
            // relative to that window.
            this._root = GameUtility.GetChild(root,"frmWindow").gameObject;
            GameUtility.GetChildComponent<Button>(_root, "btnGet").onClick.AddListener(delegate
            {
                CloseWindow();
            });
            // The as cast gives null when Showlist holds some other IList type.
            this.list_ = GetItemManager.Instance.Showlist as List<ItemShowDetail>;
            Show();

            AudioManager.Am.PlaySound("get_items.wav");
        }

        private void CloseWindow()
        {
            if (GetItemManager.Instance.Callback != null)
            {
                GetItemManager.Instance.Callback();
            }
            else
            {
                GameUtility.UnloadScene("GetItemScene");
            }
        }

        private void Show()
        {
            // Destroys any views from an earlier Show before the list is rebuilt.
            for (int i = 0; i < ItemViewList.Count; i++)
            {
                GameObject.Destroy(ItemViewList[i]);
            }
            ItemViewList = new List<GameObject>();
            GameObject parent = _root.transform.Find("itemList/Viewport/Content").gameObject;
            // Everything in this callback runs only after the prefab has loaded, so the null
            // assignment at the end of Show happens first; list_ still refers to the captured
            // list.
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "show_get_item", (item) =>
            {
                for (int i = 0; i < list_.Count; i++)
                {
                    ItemShowDetail _info = list_[i];
                    GameObject itemObj = GameObject.Instantiate(item);

                    // Icon and frame sprites load independently and are assigned whenever each
                    // arrives, which may be after the item has already scaled in.
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, _info.Url, itemObj, (sprite) =>
                    {
                        itemObj.transform.Find("itemPnl/imgItem").GetComponent<Image>().sprite = sprite;
                    });

                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, _info.Frame, itemObj, (sprite) =>
                    {
                        itemObj.transform.Find("itemPnl/imgFrame").GetComponent<Image>().sprite = sprite;
                    });
                    
                    itemObj.transform.Find("lblName").GetComponent<Text>().text = _info.Name;
                    itemObj.transform.Find("lblAmount").GetComponent<TextMeshProUGUI>().text = ("x " + _info.Amount.ToString());

                    ItemViewList.Add(itemObj);

                    // Each item starts at zero scale so ShowItem can grow it; passing false to
                    // SetParent keeps its local layout values relative to Content.
                    itemObj.transform.localScale = new Vector3(0, 0);
                    itemObj.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                    
                }
                // The coroutine starts once, after every item has been created and parented.
                m_coroutine = CoroutineManager.DoCoroutine(ShowItem(item));
                
            });
            GetItemManager.Instance.Showlist = null;
        }
        
        /// <summary>
        /// Starts a 0.15 s OutBack scale-up on each item, 0.1 s apart, so the tweens overlap: with
        /// 3 items they start at 0, 0.1 and 0.2 s and the last ends at 0.35 s.
        /// </summary>
        private IEnumerator ShowItem(GameObject item)
        {

            for (int i = 0; i < ItemViewList.Count; i++)
            {
                ItemViewList[i].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.1f);
            }


        }

        /// <summary>
        /// Registers no interests, so PureMVC routes no notifications here.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public override void HandleNotification(INotification notification)
        {
            string name = notification.Name;
            object data = notification.Body;
        }

        /// <summary>
        /// m_coroutine stays null until the prefab load finishes, hence the check; stopping it
        /// halts the pop-in if the mediator is removed mid-animation.
        /// </summary>
        public override void OnRemove()
        {
            if(m_coroutine != null)
                CoroutineManager.StopCoroutine(m_coroutine);
        }
    }
}

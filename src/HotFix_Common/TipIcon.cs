/*
 * Adds a red notification badge as a child of the host UI element. Awake creates a hidden img
 * object and loads its sprite asynchronously; the load callback shows it at 70x70, anchored to the
 * top-right corner. SetTipsSize can run before the sprite arrives, so the size is remembered and
 * reapplied after the callback's default size. Delete and OnDestroy both destroy the badge and
 * clear the field.
 */
using UnityEngine;
using UnityEngine.UI;
namespace HotFix_Common
{
    /// <summary>
    /// 可用于挂在一些系统或者活动按钮上，然后提示可以进行操作
    /// </summary>
    public class TipIcon : MonoBehaviour
    {
        GameObject imgObject;
        bool bChange;
        Vector2 ChanegV2;
        void Awake()
        {
            imgObject = new GameObject();
            imgObject.name = "img";
            imgObject.SetActive(false);
            imgObject.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>(), false);
            Image img = imgObject.AddComponent<Image>();
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Notify_Count_Red_s", imgObject, (Sprite sprite) =>
            {
                // Skips setup when the badge was removed before the sprite finished loading.
                if (imgObject != null)
                {
                    img.sprite = sprite;
                    imgObject.SetActive(true);
                    imgObject.GetComponent<RectTransform>().sizeDelta = new Vector2(70, 70);
                    imgObject.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
                    imgObject.GetComponent<RectTransform>().anchorMin = new Vector2(1f, 1f);
                    // Offsets by half the host's size minus 5, e.g. a 200x100 host puts the badge
                    // at (95, 45).
                    imgObject.transform.localPosition = new Vector3(this.gameObject.GetComponent<RectTransform>().sizeDelta.x / 2 - 5, this.gameObject.GetComponent<RectTransform>().sizeDelta.y / 2 - 5, 0);

                    if (bChange)
                    {
                        bChange = false;
                        imgObject.GetComponent<RectTransform>().sizeDelta = ChanegV2;
                    }
                }
            });
        }

        /// <summary>
        /// 调整大小
        /// </summary>
        public void SetTipsSize(Vector2 v2)
        {
            imgObject.GetComponent<RectTransform>().sizeDelta = v2;
            ChanegV2 = v2;
            bChange = true;
        }
        void OnDestroy()
        {
            if (imgObject != null)
            {
                Destroy(imgObject);
                imgObject = null;
            }
        }
        /// <summary>
        /// 删除对应提示
        /// </summary>
        public void Delete()
        {
            if (imgObject != null)
            {
                Destroy(imgObject);
                imgObject = null;
            }
        }
    }
}

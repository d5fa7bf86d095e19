/*
 * Scales its RectTransform uniformly at Start so the rect covers its parent on both axes, plus a
 * small margin.
 */
using UnityEngine;

namespace HotFix_Common
{
    public class ImageFixedWidth : MonoBehaviour {

        // Use this for initialization
        void Start()
        {
            var rt = GetComponent<RectTransform>().rect;
            var prt = transform.parent.GetComponent<RectTransform>().rect;
            float scale = 1;
            // The axis where the parent is relatively larger decides. Example: a 200x100 parent
            // over a 100x100 image gives 2 > 1, so scale = 200/100 + 0.002 = 2.002 and the image
            // becomes 200.2 on each side.
            if (prt.width / prt.height > rt.width / rt.height)
            {
                scale = prt.width / rt.width+0.002f;
            }
            else
            {
                scale = prt.height / rt.height+0.002f;
            }
            
                GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
        }
    }
}

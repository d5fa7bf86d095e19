/*
 * Registers the most recently awakened instance as a global and keeps it across scene loads; Init
 * only sets a one-time static flag.
 */
using UnityEngine;

namespace HotFix_Common
{
    public class XLuaUtils : MonoBehaviour
    {
        static bool isFirstInit = false;
        public static XLuaUtils instance = null;

        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        public void Init()
        {
            if (!isFirstInit)
            {
                isFirstInit = true;
            }
        }

        private void OnDestroy()
        {
        }
    }
}

using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_Common
{
    /// <summary>
    /// The link spinner's state: show puts up the server link notice ("[Loading]ServerLink") with
    /// its text; close lets it hide on its next update.
    /// </summary>
    public class LoadingManager
    {
        public static readonly LoadingManager Instance = new LoadingManager();

        public bool Show;
        public string loadTipStr = "";

        public void show(string tip)
        {
            Show = true;
            loadTipStr = tip;
            GameObject root = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(go => go.name == "[Loading]ServerLink");
            if (root != null)
            {
                root.SetActive(true);
                GameUtility.GetChildComponent<Text>(root, "Text").text = tip;
            }
        }

        public void close(object data = null)
        {
            Show = false;
        }
    }
}

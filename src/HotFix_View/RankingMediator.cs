using System.Collections.Generic;
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_View
{
    /// <summary>
    /// The adventure ranking panel: one row per entry of the proxy's rankingList, with its rank,
    /// name and desc. The close button destroys the panel, so the next ranking makes a new one.
    /// </summary>
    public class RankingMediator : Mediator
    {
        public new const string NAME = "RankingMediator";

        public RankingMediator(GameObject root) : base(NAME)
        {
            GameUtility.GetChildComponent<Button>(root, "btnClose").onClick.AddListener(() =>
            {
                GameObject.Destroy(root);
            });
            AdventureMapProxy proxy = (AdventureMapProxy)Facade.RetrieveProxy("AdventureMapProxy");
            Transform parent = root.transform.Find("itemList/Viewport/Content");
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "ranking_item", (GameObject item) =>
            {
                foreach (RankingDetail detail in proxy.Info.rankingList)
                {
                    GameObject row = GameObject.Instantiate(item);
                    row.transform.Find("lblRanking").GetComponent<Text>().text = detail.player.Ranking.ToString();
                    row.transform.Find("lblName").GetComponent<Text>().text = detail.player.Name;
                    row.transform.Find("lblDesc").GetComponent<Text>().text = detail.Desc;
                    row.transform.SetParent(parent, false);
                }
            });
        }

        public override IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public override void HandleNotification(INotification notification)
        {
        }
    }
}

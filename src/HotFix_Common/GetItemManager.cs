using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace HotFix_Common
{
    /// <summary>The rewards to show in the get-item popup ("GetItemScene"), and what runs when it closes.</summary>
    public class GetItemManager
    {
        public static readonly GetItemManager Instance = new GetItemManager();

        /// <summary>The rewards shown next, a List of ItemShowDetail.</summary>
        public object Showlist;
        public Action Callback;

        /// <summary>
        /// Shows the list given, or without one the rewards queued in Showlist; false when there
        /// is nothing to show.
        /// </summary>
        public bool show(object list, Action callback = null)
        {
            List<ItemShowDetail> items = (list ?? Showlist) as List<ItemShowDetail>;
            if (items == null || items.Count == 0)
            {
                return false;
            }
            Showlist = items;
            Callback = callback;
            SimpleLoader.LoadSceneAsync("GetItemScene", null, LoadSceneMode.Additive, false);
            return true;
        }
    }
}

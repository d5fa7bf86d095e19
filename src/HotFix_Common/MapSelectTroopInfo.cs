/*
 * Keeps a list of map troop details and loads a JSON table of map data in the background.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class MapSelectTroopInfo
    {
        public List<MapSelectTroopDetail> List { set; get; }
        public JArray basicSelectMapList;

        public MapSelectTroopInfo()
        {
            List = new List<MapSelectTroopDetail>();
            // The load finishes later, so basicSelectMapList is null until the callback runs. List
            // starts empty and is filled by other code.
            SimpleLoader.LoadTextAsync("Json/basic_adventure_select_troop_detail.json", dataJson =>
            {
                basicSelectMapList = JArray.Parse(dataJson);
            });
        }
    }
}

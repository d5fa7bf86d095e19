/*
 * Pairs an adventure system detail with its scene object; the class only holds the two references
 * passed to its constructor.
 */
using HotFix_Common;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine.EventSystems;

namespace HotFix_View
{
    [ RequireComponent( typeof(EventTrigger) )]
    public class TowerInfo
    {
        public AdventureSysDetail AdSys;
        public GameObject Obj;
        public TowerInfo(AdventureSysDetail adsys, GameObject obj)
        {
            this.AdSys = adsys;
            this.Obj = obj;
        }
    }
}

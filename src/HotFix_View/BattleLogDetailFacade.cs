/*
 * A PureMVC facade whose constructor only runs the base Facade setup; it registers no mediators or
 * proxies.
 */
using Net.Protocol;
using AMF;
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine.SceneManagement;
using DG.Tweening;
using HotFix_Common;

namespace HotFix_View
{
    public class BattleLogDetailFacade : Facade
    {
        public BattleLogDetailFacade()
            : base()
        {
        }
    }
}

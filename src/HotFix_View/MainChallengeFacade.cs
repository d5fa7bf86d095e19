/*
 * Registers MainChallengeView on the canvas as a mediator, exposed through property m; OnUpdate
 * forwards to its OnUpdate when m is set, and OnRemove unregisters it by name.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class MainChallengeFacade : Facade
    {
        public MainChallengeView m { get; set; }
        public MainChallengeFacade(GameObject canvas)
        {
            m = new MainChallengeView(canvas);
            this.RegisterMediator(m);
        }

        public void OnRemove()
        {
            this.RemoveMediator("MainChallengeView");
        }

        public void OnUpdate()
        {
            if(m != null)
            {
                m.OnUpdate();
            }
        }
    }
}

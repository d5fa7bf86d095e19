/*
 * Makes sure a CdkProxy exists in the facade, registering one only when none is found, then
 * registers the CDK mediator on the canvas; OnRemove drops only the mediator.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;

namespace HotFix_View
{
    public class CdkFacade : Facade
    {
        public CdkFacade(GameObject canvas)
        {
            var cdk_proxy = (CdkProxy)RetrieveProxy(CdkProxy.NAME);
            if (cdk_proxy == null)
            {
                RegisterProxy(new CdkProxy());
                cdk_proxy = (CdkProxy)RetrieveProxy(CdkProxy.NAME);
            }
            RegisterMediator(new CdkMediator(canvas));
        }
        public void OnRemove()
        {
            RemoveMediator(CdkMediator.NAME);
        }
    }
}

using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app store's listener, on the main screen's "InAppPurchasingManager" object: the store
/// hands each finished purchase to ProcessPurchase, which passes it to the purchases mediator.
/// </summary>
public class InAppPurchasingManager : MonoBehaviour
{
    public static InAppPurchasingManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ProcessPurchase(Product product)
    {
        Facade.Instance.SendNotification("InAppPurchasingManagerMediator.ON_PAY_SUCCESSED", product);
    }
}

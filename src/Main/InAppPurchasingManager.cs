using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app store's listener, on the main screen's "InAppPurchasingManager" object, kept for the
/// whole run: it sets the store up with the top-up packs (the configuration's "pay_list" ids),
/// asks it for the pack of each order the billing takes, and hands each finished purchase to
/// ProcessPurchase, which passes it to the purchases mediator; the billing then answers the order
/// paid on SDKManagerMediator.ON_PAY.
/// </summary>
public class InAppPurchasingManager : MonoBehaviour, IStoreListener
{
    public static InAppPurchasingManager Instance { get; private set; }

    IStoreController controller;

    /// <summary>The server's order number waiting on each pack.</summary>
    readonly Dictionary<string, string> orders = new Dictionary<string, string>();

    void Awake()
    {
        // The main screen makes one each time it opens; the first one stays.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (PayItem item in ConfigDataUtils.Instance().PayList)
        {
            builder.AddProduct(item.Id, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Asks the store for the order's pack. order is the game server's order: its number
    /// "CpOrderNumber" and its pack "ProductId". The purchase waits in the store until paid.
    /// </summary>
    public void Purchase(JObject order)
    {
        if (controller == null)
        {
            return;
        }
        orders[order["ProductId"].ToString()] = order["CpOrderNumber"].ToString();
        controller.InitiatePurchase(order["ProductId"].ToString());
    }

    public void ProcessPurchase(Product product)
    {
        Facade.Instance.SendNotification("InAppPurchasingManagerMediator.ON_PAY_SUCCESSED", product);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
    {
        Product product = purchaseEvent.purchasedProduct;
        ProcessPurchase(product);
        if (orders.TryGetValue(product.definition.id, out string order))
        {
            orders.Remove(product.definition.id);
            JObject answer = new JObject { ["Code"] = 0, ["CpOrderNumber"] = order, ["TransNo"] = product.transactionID };
            Facade.Instance.SendNotification("SDKManagerMediator.ON_PAY", answer.ToString());
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store: " + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Store: " + failureReason);
    }
}

// Stand-in for the Google in-app billing plug-in: billing is reported as supported, an inventory
// query answers with no purchases and the asked-for products (price unknown, ""), and every
// purchase fails because nothing is paid. Events are raised synchronously. Nothing here can
// make a purchase succeed.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
    public GooglePurchase(string productId)
    {
        this.productId = productId;
    }

    public string productId { get; set; }
}

public class GoogleSkuInfo
{
    public GoogleSkuInfo(string productId, string price)
    {
        this.productId = productId;
        this.price = price;
    }

    public string productId { get; set; }
    public string price { get; set; }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null)
        {
            billingSupportedEvent();
        }
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(purchases, skus);
        }
    }

    internal static void RaiseQueryInventoryFailed(string error)
    {
        if (queryInventoryFailedEvent != null)
        {
            queryInventoryFailedEvent(error);
        }
    }

    internal static void RaisePurchaseFailed(string error)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error);
        }
    }
}

public static class GoogleIAB
{
    private const string NotBound = "billing service not bound: call init first (billing stand-in)";

    private static bool bound;

    /// <summary>Binds the billing service and raises billingSupportedEvent.</summary>
    public static void init(string publicKey)
    {
        bound = true;
        UnityEngine.Debug.Log("GoogleIAB: init");
        GoogleIABManager.RaiseBillingSupported();
    }

    // No purchase ever arrives, so there is no signature to verify.
    public static void setAutoVerifySignatures(bool shouldVerify)
    {
    }

    /// <summary>
    /// Raises queryInventorySucceededEvent with no purchases and one GoogleSkuInfo (price "")
    /// per distinct asked-for product id, or queryInventoryFailedEvent when not bound.
    /// </summary>
    public static void queryInventory(string[] skus)
    {
        UnityEngine.Debug.Log("GoogleIAB: queryInventory " + (skus == null ? "" : string.Join(", ", skus)));
        if (!bound)
        {
            GoogleIABManager.RaiseQueryInventoryFailed(NotBound);
            return;
        }
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        HashSet<string> seen = new HashSet<string>();
        if (skus != null)
        {
            foreach (string sku in skus)
            {
                if (!string.IsNullOrEmpty(sku) && seen.Add(sku))
                {
                    infos.Add(new GoogleSkuInfo(sku, string.Empty));
                }
            }
        }
        GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), infos);
    }

    /// <summary>Always raises purchaseFailedEvent: nothing is paid.</summary>
    public static void purchaseProduct(string sku)
    {
        UnityEngine.Debug.Log("GoogleIAB: purchaseProduct " + sku);
        GoogleIABManager.RaisePurchaseFailed(bound ? "purchase failed: not paid (billing stand-in)" : NotBound);
    }

    public static void unbindService()
    {
        UnityEngine.Debug.Log("GoogleIAB: unbindService");
        bound = false;
    }
}

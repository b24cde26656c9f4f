/*
 * Adapts the Google in-app billing plugin to IStore by handling its static manager events and
 * re-raising them as store events. Construction subscribes, enables client-side signature checks
 * and calls init; once billing is reported supported, the inventory is queried for the product IDs
 * given at construction. A successful query rebuilds the product dictionary, announces the product
 * list and replays every owned purchase as a purchase success, which is how restoring works.
 * Purchases and restores are refused with a logged error until billing is supported, and Dispose
 * unsubscribes and unbinds once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidIABWrapper : IStore, IDisposable
{
	private bool disposed = false;
	/// <summary>
	/// Set only by the billing events, so it stays false until the plugin answers and early
	/// purchase calls are refused.
	/// </summary>
	private bool billingSupported = false;
	private string[] productIDs;
	private Dictionary<string, Product> products = new Dictionary<string, Product>(); 

	public AndroidIABWrapper(string[] productIDs, string publicKey)
	{
		Debug.Log ("AndroidIABWrapper Initialise");
		this.productIDs = productIDs;

		// Listen to all events
		GoogleIABManager.billingSupportedEvent += GoogleIABManager_billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += GoogleIABManager_billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += GoogleIABManager_queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += GoogleIABManager_purchaseFailedEvent;
		
		// Perform signature verification on the client side
		GoogleIAB.setAutoVerifySignatures( true );

		// Initialise the plugin
		GoogleIAB.init( publicKey );
	}
	public event Action<Purchase> PurchaseSuccesfulEvent;
	public event Action<string> PurchaseFailedEvent;
	public event Action<List<Product>> ProductListReceivedEvent;
	public event Action<string> ProductListRequestFailedEvent;
	public event Action RestorePurchasesSuccesfulEvent;
	public event Action<string> RestorePurchasesFailedEvent;
	
	// Purchase failed
	private void GoogleIABManager_purchaseFailedEvent (string error)
	{
		if(PurchaseFailedEvent != null)
		{
			PurchaseFailedEvent(error);
		}
	}
	
	// Purchase was successful
	
	private void GoogleIABManager_purchaseSucceededEvent (GooglePurchase purchase)
	{
		Purchase p = new Purchase(purchase.productId);
		
		if(PurchaseSuccesfulEvent != null)
		{
			PurchaseSuccesfulEvent(p);
		}
	}

	// Query inventory failed
	private void GoogleIABManager_queryInventoryFailedEvent (string error)
	{
		// One inventory query serves both the product list and restores, so a failure is reported
		// through both failure events.
		if(ProductListRequestFailedEvent != null)
		{
			ProductListRequestFailedEvent(error);
		}
		
		if(RestorePurchasesFailedEvent != null)
		{
			RestorePurchasesFailedEvent(error);
		}
	}
	
	// Query inventory succeeded
	private void GoogleIABManager_queryInventorySucceededEvent (List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
	{
		Debug.Log ("AndroidIABWrapper Received inventory");
		
		// Populate dictionary of products
		this.products = new Dictionary<string, Product>();
		// The dictionary is replaced rather than cleared, so a reference returned earlier by
		// GetAvailableProducts keeps the old contents; Add throws if two SKUs share a product ID.
		for(int i = 0; i < products.Count; i++)
		{
			GoogleSkuInfo product = products[i];
			Product p = new Product(product.productId, product.price);
			this.products.Add(p.productID, p);
			
		}
		
		// Send out event
		if(ProductListReceivedEvent != null)
		{
			ProductListReceivedEvent(new List<Product>(this.products.Values));
		}
		
		// Owned purchases go through the same handler as fresh ones, so a restore or the first
		// query raises PurchaseSuccesfulEvent for content bought earlier.
		for(int i = 0; i < purchases.Count; i++)
		{
			GooglePurchase purchase = purchases[i];
			
			// Send out event
			GoogleIABManager_purchaseSucceededEvent(purchase);
		}
	}
	
	// Billing not supported
	private void GoogleIABManager_billingNotSupportedEvent (string error)
	{
		this.billingSupported = false;
		Debug.Log ("AndroidIABWrapper Billing not supported: " + error);
	}
	
	// Billing supported
	private void GoogleIABManager_billingSupportedEvent ()
	{
		this.billingSupported = true;
        GoogleIAB.setAutoVerifySignatures(true);
        // The first query runs here because products are only requested once billing is confirmed.
        GoogleIAB.queryInventory( productIDs );
		Debug.Log ("AndroidIABWrapper Billing supported.");
	}
	
	public bool CanPurchase ()
	{
		return this.billingSupported;
	}
	
	public Dictionary<string, Product> GetAvailableProducts ()
	{
		return this.products;
	}
	
	public void PurchaseProduct (string productID)
	{
		if(CanPurchase())
		{
            GoogleIAB.purchaseProduct(productID);
        }
		else
		{
			Debug.LogError("AndroidIABWrapper Tried to make purchase but In-App-Billing not supported.");
		}
	}

	public void RestorePurchases ()
	{
		if(CanPurchase())
		{
            // Query inventory
            GoogleIAB.queryInventory( productIDs );
		}
		else
		{
			Debug.LogError("AndroidIABWrapper Tried to restore purchases but In-App-Billing not supported.");
		}
	}

	public void Dispose()
	{
		// The flag makes repeat calls do nothing; removing the handlers from the static events
		// stops them firing into, and holding on to, this instance.
		if( !disposed )
		{
			disposed = true;
			// Remove event handlers
			GoogleIABManager.billingSupportedEvent -= GoogleIABManager_billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= GoogleIABManager_billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= GoogleIABManager_queryInventoryFailedEvent;
			GoogleIABManager.purchaseSucceededEvent -= GoogleIABManager_purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= GoogleIABManager_purchaseFailedEvent;

			// Unbind the service
			GoogleIAB.unbindService();
		}
	}
}

/*
 * Scene-wide store facade: Awake registers the singleton, Start builds product IDs from the locked
 * content packs and creates the Android billing wrapper, then every wrapper event is forwarded to
 * this class's own events. A successful purchase first unlocks the matching content pack through
 * LevelManager and is then re-raised. Public calls delegate to the wrapper and throw when none
 * exists, except CanPurchase, which returns false. Disabling the component disposes the wrapper.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameStore : MonoBehaviour, IStore, IDisposable
{
	/// <summary>
	/// Created in Start, so the public calls throw if made before the first Start runs.
	/// </summary>
	private IStore store;
	
	private static GameStore instance;
	
	// Prefix of all Content Pack Product IDs
	private const string ContentPackProductIDPrefix = "contentpack";
	
	private const string UnsupportedPlatform = "In-App Store not supported on this build or platform";
	
	public event Action<Purchase> PurchaseSuccesfulEvent;
	public event Action<string> PurchaseFailedEvent;
	public event Action<List<Product>> ProductListReceivedEvent;
	public event Action<string> ProductListRequestFailedEvent;
	public event Action RestorePurchasesSuccesfulEvent;
	public event Action<string> RestorePurchasesFailedEvent;
	
	// Singleton
	public static GameStore Instance
	{
		get
		{
			return instance;
		}
	}
	
	// Assign singleton instance
	void Awake()
	{
		// A second GameStore only logs and then replaces the first as the instance.
		if(instance != null)
		{
			Debug.LogError("Multiple GameStores present in the scene!", this);
		}
		
		instance = this;
	}

    // Initialise the store
    void Start ()
	{
        string[] productIDs = GatherProductIDs();
        
        // LevelManager.Instance must already hold its content list here, since GatherProductIDs
        // reads it.
        store = new AndroidIABWrapper(productIDs, ComputePublicKey());
			
		// Subscribe to events
		if(store != null)
		{
			store.ProductListReceivedEvent += ProductListReceivedEventHandler;
			store.ProductListRequestFailedEvent += ProductListRequestFailedEventHandler;
			store.PurchaseSuccesfulEvent += PurchaseSuccesfulEventHandler;
			store.PurchaseFailedEvent += PurchaseFailedEventHandler;
			store.RestorePurchasesSuccesfulEvent += RestorePurchasesSuccesfulEventHandler;
			store.RestorePurchasesFailedEvent += RestorePurchasesFailedEventHandler;
		}
	}

    void OnDisable()
    {
        // Ties the wrapper's lifetime to this component: disabling unsubscribes from the wrapper
        // and disposes it.
        Dispose ( );
    }
    
    private char GetSeparator ()
    {
        // Seems only works with underscore
        return '_';
    }
    
    /// <summary>
    /// Example: a pack named "forest" gives "contentpack_forest"; GatherProductIDs builds the same
    /// form, and HandlePurchase splits it back on the separator.
    /// </summary>
    public string GetProductID(ContentPack pack)
    {
        return ContentPackProductIDPrefix + GetSeparator().ToString() + pack.name;
    }
    
    private string[] GatherProductIDs()
    {
        // Gather product IDs
        List<string> productIDs = new List<string>();
		
		// Find locked ContentPacks and create Product IDs for them
		List<ContentPack> contentPacks = LevelManager.Instance.content;
        for(int i = 0; i < contentPacks.Count; i++)
        {
            ContentPack pack = contentPacks[i];
            // Only locked packs are offered, so packs already unlocked are never queried or
            // restored.
            if(pack.IsLocked)
            {
                string productID = ContentPackProductIDPrefix + GetSeparator().ToString() + pack.name;
                productIDs.Add( productID );
                Debug.Log("Product: " + productID);
            }
        }

		return productIDs.ToArray();
    }
    
    // Handle Product processing on the client side
    private void HandlePurchase(string productID)
    {
        ReleaseManager releaseManager = ReleaseManager.Instance;
        
        // Example: "contentpack_forest" splits into "contentpack" and "forest"; the first part
        // selects content packs and the second names the pack to unlock. IDs with another prefix
        // are ignored.
        string[] parts = productID.Split( new char[] {GetSeparator()} );
        
        if (parts [ 0 ].Equals ( ContentPackProductIDPrefix ))
        {
        	string packName = parts[ 1 ];
            LevelManager.Instance.SetContentPackLockedState( packName, false );
        }
    }
	
		public bool CanPurchase()
	{
        if (store != null)
        {
            return store.CanPurchase();
        }
		
        return false;
	}
	
	public Dictionary<string, Product> GetAvailableProducts()
	{
        if(store != null)
        {
            return store.GetAvailableProducts();
        }
        else
        {
		    throw new Exception(UnsupportedPlatform);
        }
	}
	
	public void PurchaseProduct(string productID)
	{
        if(store != null)
        {
            store.PurchaseProduct(productID);
        }
        else
        {
		    throw new Exception (UnsupportedPlatform);
        }
	}
	
	public void RestorePurchases()
	{
        if(store != null)
        {
            store.RestorePurchases();
        }
        else
        {
		    throw new Exception(UnsupportedPlatform);
        }
	}
	
	/// <summary>
	/// Handlers are removed before the wrapper is disposed, and the wrapper's own flag makes its
	/// cleanup run once.
	/// </summary>
	public void Dispose()
	{
		if(store != null)
		{
			// Unsubscribe from events
			store.ProductListReceivedEvent -= ProductListReceivedEventHandler;
			store.ProductListRequestFailedEvent -= ProductListRequestFailedEventHandler;
			store.PurchaseSuccesfulEvent -= PurchaseSuccesfulEventHandler;
			store.PurchaseFailedEvent -= PurchaseFailedEventHandler;
			store.RestorePurchasesSuccesfulEvent -= RestorePurchasesSuccesfulEventHandler;
			store.RestorePurchasesFailedEvent -= RestorePurchasesFailedEventHandler;
			
			store.Dispose();
		}
	}

	/// <summary>
	/// Each handler below re-raises its event only when someone has subscribed, avoiding a call on
	/// a null delegate.
	/// </summary>
	private void RestorePurchasesFailedEventHandler (string error)
	{
		if(RestorePurchasesFailedEvent != null)
		{
			RestorePurchasesFailedEvent(error);
		}
	}

	private void RestorePurchasesSuccesfulEventHandler ()
	{
		if(RestorePurchasesSuccesfulEvent != null)
		{
			RestorePurchasesSuccesfulEvent();
		}
	}
	
	private void PurchaseFailedEventHandler (string error)
	{
		if(PurchaseFailedEvent != null)
			PurchaseFailedEvent( error );
	}
	
	private void PurchaseSuccesfulEventHandler (Purchase purchase)
	{
		// Track purchase
		HandlePurchase( purchase.productID );
		
		// The pack is unlocked before listeners hear of the purchase, so their handlers already
		// see it unlocked.
		if(PurchaseSuccesfulEvent != null)
			PurchaseSuccesfulEvent( purchase );
	}
	
	private void ProductListRequestFailedEventHandler (string error)
	{
		if(ProductListRequestFailedEvent != null)
			ProductListRequestFailedEvent( error );
	}
	
	private void ProductListReceivedEventHandler (List<Product> products)
	{
		if(ProductListReceivedEvent != null)
			ProductListReceivedEvent( products );
	}
	
    /// <summary>
    /// Joins three key parts in order, first replacing every '*' with '/' in the second part; the
    /// result is the public key the billing wrapper uses for signature checks.
    /// </summary>
    public string ComputePublicKey()
    {
        string keyPart1 = "YOUR_PUBLIC_KEY_PART_1";
        
        string keyPart2 = "YOUR_PUBLIC_KEY_PART_2";
        keyPart2 = keyPart2.Replace('*', '/');
        
        string keyPart3 = "YOUR_PUBLIC_KEY_PART_3";
        return keyPart1 + keyPart2 + keyPart3;
    }
}

using System;
using System.Collections.Generic;

// An in-app store: product list, purchases and restoring earlier purchases. Results arrive
// through the events.
public interface IStore
{
	event Action<Purchase> PurchaseSuccesfulEvent;
	event Action<string> PurchaseFailedEvent;
	event Action<List<Product>> ProductListReceivedEvent;
	event Action<string> ProductListRequestFailedEvent;
	event Action RestorePurchasesSuccesfulEvent;
	event Action<string> RestorePurchasesFailedEvent;

	bool CanPurchase();
	Dictionary<string, Product> GetAvailableProducts();
	void PurchaseProduct(string productID);
	void RestorePurchases();
	void Dispose();
}

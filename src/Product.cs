/// <summary>
/// Immutable pair of a store product ID and its price string.
/// </summary>
public class Product
{
	public readonly string productID;
	public readonly string purchasePrice;
	
	public Product(string productID, string purchasePrice)
	{
		this.productID = productID;
		this.purchasePrice = purchasePrice;
	}
}

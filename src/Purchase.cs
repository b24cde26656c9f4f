/// <summary>
/// Immutable record of the product ID a purchase was made for.
/// </summary>
public class Purchase
{
	public readonly string productID;
	
	public Purchase(string productID)
	{
		this.productID = productID;
	}
}

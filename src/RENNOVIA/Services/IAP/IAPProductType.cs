namespace RENNOVIA.Services.IAP
{
	/// <summary>
	/// How a product is sold: a consumable is bought again and again, a non-consumable once for good.
	/// </summary>
	public enum IAPProductType
	{
		Consumable,
		NonConsumable
	}
}

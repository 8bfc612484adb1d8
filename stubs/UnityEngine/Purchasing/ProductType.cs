// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductType (billing stand-in).
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}
}

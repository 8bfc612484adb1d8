// Stand-in for Unity IAP's UnityEngine.Purchasing.IStoreController (billing stand-in).
namespace UnityEngine.Purchasing
{
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}
}

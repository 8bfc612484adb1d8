// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductDefinition (billing stand-in).
namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		internal ProductDefinition(string storeSpecificId)
		{
			this.storeSpecificId = storeSpecificId;
		}

		public string storeSpecificId { get; private set; }
	}
}

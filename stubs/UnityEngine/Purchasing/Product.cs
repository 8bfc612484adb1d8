// Stand-in for Unity IAP's UnityEngine.Purchasing.Product (billing stand-in).
namespace UnityEngine.Purchasing
{
	/// <summary>
	/// availableToPurchase is always true here, unlike Unity IAP.
	/// </summary>
	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public bool availableToPurchase
		{
			get { return true; }
		}
	}
}

// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductCollection (billing stand-in).
namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		private Product[] mProducts;

		internal ProductCollection(Product[] products)
		{
			mProducts = products;
		}

		public Product[] all
		{
			get { return mProducts; }
		}

		public Product WithStoreSpecificID(string id)
		{
			foreach (Product product in mProducts)
			{
				if (product.definition.storeSpecificId == id)
				{
					return product;
				}
			}
			return null;
		}
	}
}

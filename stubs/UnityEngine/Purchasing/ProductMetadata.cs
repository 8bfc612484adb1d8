// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductMetadata (billing stand-in).
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		internal ProductMetadata(string localizedPriceString, string isoCurrencyCode)
		{
			this.localizedPriceString = localizedPriceString;
			this.isoCurrencyCode = isoCurrencyCode;
		}

		public string localizedPriceString { get; private set; }

		public string isoCurrencyCode { get; private set; }
	}
}

// Stand-in for Unity IAP's UnityEngine.Purchasing.ConfigurationBuilder (billing stand-in): collects the products asked for.
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Instance ignores its modules; AddProduct keeps only a GooglePlay ID, unlike Unity IAP.
	/// </summary>
	public class ConfigurationBuilder
	{
		internal StandInStore mStore = new StandInStore();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			return (T)(object)mStore;
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeSpecificId = id;
			foreach (var pair in storeIDs)
			{
				if (pair.Key == GooglePlay.Name)
				{
					storeSpecificId = pair.Value;
				}
			}
			mStore.AddProduct(new ProductDefinition(storeSpecificId));
			return this;
		}
	}
}

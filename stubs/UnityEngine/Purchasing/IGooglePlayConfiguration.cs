// Stand-in for Unity IAP's UnityEngine.Purchasing.IGooglePlayConfiguration (billing stand-in).
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}
}

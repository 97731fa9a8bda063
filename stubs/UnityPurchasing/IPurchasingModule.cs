// Stand-in for Unity IAP (UnityEngine.Purchasing.Extension.IPurchasingModule): the store module handed to ConfigurationBuilder.
namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}

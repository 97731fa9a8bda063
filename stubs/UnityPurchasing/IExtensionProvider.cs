// Stand-in for Unity IAP (UnityEngine.Purchasing.IExtensionProvider): the store-specific extensions (none in the stand-in).
namespace UnityEngine.Purchasing
{
	public interface IExtensionProvider
	{
	}
}

// Stand-in for the Kongregate SDK (Kongregate.KongAPI): what the API object offers to callers.
namespace Kongregate
{
	public interface KongAPI
	{
		KongAnalytics Analytics { get; }
	}
}

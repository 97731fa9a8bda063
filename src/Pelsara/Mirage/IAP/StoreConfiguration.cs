/*
 * Asset that holds the store's product list and the two Android public keys, and builds
 * per-platform product id arrays that follow the list's stored order.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelsara.Mirage.IAP
{
	[CreateAssetMenu]
	public class StoreConfiguration : ScriptableObject
	{
		[SerializeField, FormerlySerializedAs("iosBundles")]
		ProductInfo[] bundles;

		/// <summary>
		/// Private and without SerializeField, so Unity does not save it in the asset; it reads
		/// false after load, and GetAndroidPublicKey then returns the debug key.
		/// </summary>
		bool useProductionKeys;

		[SerializeField]
		string androidPublicKeyProduction;

		[SerializeField]
		string androidPublicKeyDebug;

		public string AndroidPublicKeyProduction
		{
			get { return androidPublicKeyProduction; }
		}

		public string AndroidPublicKeyDebug
		{
			get { return androidPublicKeyDebug; }
		}

		public ProductInfo[] ProductBundles
		{
			get { return bundles; }
		}

		public string GetAndroidPublicKey()
		{
			if (useProductionKeys)
			{
				return androidPublicKeyProduction;
			}
			return androidPublicKeyDebug;
		}

		public string[] GetiOSBundleIds()
        {
			// Index i of the result holds bundles[i]'s id, so the order matches ProductBundles; a
			// null array or null entry throws NullReferenceException.
			string[] bundleIDs = new string[bundles.Length];
			for(int i = 0; i < bundleIDs.Length; i++)
            {
				bundleIDs[i] = bundles[i].ProductId;
            }
			return bundleIDs;
        }

        public string[] GetAndroidBundleIds()
        {
            string[] bundleIDs = new string[bundles.Length];
            for (int i = 0; i < bundleIDs.Length; i++)
            {
                bundleIDs[i] = bundles[i].AndroidProductId;
            }
            return bundleIDs;
        }
	}
}

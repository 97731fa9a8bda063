/*
 * Component exposing a pack identifier string, set in the inspector, as read-only.
 */
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public class PackID : MonoBehaviour
	{
		[SerializeField] private string packID;

		public string PackId { get { return packID; }}
	}
}

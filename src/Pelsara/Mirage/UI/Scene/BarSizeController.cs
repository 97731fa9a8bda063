/*
 * Sizes a bar made of a stretched middle piece and a top cap. The size becomes the middle's Y
 * scale and the top's local Y position.
 */
using UnityEngine;

namespace Pelsara.Mirage.UI.Scene
{
	public class BarSizeController : MonoBehaviour 
	{
		[SerializeField]
		Transform top;
		[SerializeField]
		Transform middle;

		public void SetSize(int size)
		{
			Vector3 position;

			position = top.transform.localPosition;
			position.y = size;
			top.transform.localPosition = position;

			Vector3 scale;

			scale = middle.transform.localScale;
			scale.y = size;
			middle.transform.localScale = scale;
		}
	}
}

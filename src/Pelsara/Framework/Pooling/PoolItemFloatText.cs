/*
 * Floating text label drawn from a pool that turns to face the main camera on activation and hides
 * itself after the serialized lifetime. Whether the item is free depends only on the stored
 * coroutine: Activate starts it and ReleaseItem stops and clears it. So an item is available
 * exactly when no timer is pending.
 */
namespace Pelsara.Framework.Pooling
{
	using System.Collections;

	using UnityEngine;

	[RequireComponent(typeof(TextMesh))]
	public class PoolItemFloatText : PoolItem
	{
		private IEnumerator routine;

		private TextMesh scoreText;

		private Color color;

		[SerializeField]
		private float lifetime;

		private void Awake()
		{
			this.scoreText = this.GetComponent<TextMesh>();
		}

		public void SetText(string text, Color color)
		{
			if (this.scoreText != null)
			{
				this.scoreText.text = text;
				// Alpha is forced to 1, so a caller passing a faded or transparent colour still
				// gets fully visible text.
				color.a = 1f;
				this.scoreText.color = color;
			}
		}

		public override void Activate(Vector3 pos, Quaternion rot)
		{
			this.transform.position = pos;
			this.transform.rotation = rot;

			this.Activate();
		}

		public override void Activate()
		{
			this.transform.LookAt(Camera.main.transform.position);
			// LookAt points the forward axis at the camera. The half turn then makes the label's
			// readable face point at the camera.
			this.transform.Rotate(Vector3.up, 180f);

			this.gameObject.SetActive(true);

			this.routine = this.FloatTextRoutine();
			this.StartCoroutine(this.routine);
		}

		private IEnumerator FloatTextRoutine()
		{
			yield return new WaitForSeconds(this.lifetime);

			// Releasing from inside the coroutine stops it and nulls routine, which makes
			// IsAvailable return true again.
			this.ReleaseItem();
		}

		public override bool IsAvailable()
		{
			return this.routine == null;
		}

		public override void ReleaseItem()
		{
			this.gameObject.SetActive(false);
			
			if (null != routine)
			{
				this.StopCoroutine(this.routine);
				this.routine = null;
			}
		}
	}
}

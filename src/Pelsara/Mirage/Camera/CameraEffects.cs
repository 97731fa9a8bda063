/*
 * Registers itself with the service locator and shakes its own transform position with DOTween. A
 * new shake kills the running one first, so shakes never stack.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;

namespace Pelsara.Mirage.Camera
{
	public class CameraEffects : MonoBehaviour
	{
		Tweener activeTween;

		void Awake()
		{
			ServiceLocator.Instance.RegisterInstance(this);
		}

		void OnDestroy()
		{
			ServiceLocator.Instance.Remove<CameraEffects>();
		}

		public Tweener Shake(float duration, Vector3 strength, int vibrato = 15, float randomness = 40, bool snapping = false, bool fadeOut = true)
		{
			KillActiveTween();
			// When the shake finishes, the stored tween is killed.
			activeTween = transform.DOShakePosition(duration, strength, vibrato, randomness, snapping, fadeOut).OnComplete(MoveToRestPosition);
			return activeTween;
		}

		void MoveToRestPosition()
		{
			KillActiveTween();
		}

		private void KillActiveTween()
		{
			if (activeTween != null)
			{
				activeTween.Kill();
			}
		}
	}
}

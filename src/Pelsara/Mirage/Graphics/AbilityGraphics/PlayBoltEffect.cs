/*
 * Moves an ability projectile from its current position to a target with DOTween, in a straight
 * line or along an arc. The public coroutine waits for the delay, fires the start trigger and then
 * runs the path chosen by pathTypes, waiting until the tween completes. After the move it fires
 * the end trigger and starts WaitForDespawn as a separate routine, so this coroutine ends without
 * waiting for it.
 */
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Tasks;
using UnityEngine;
using Image = UnityEngine.UI.Image;

namespace Pelsara.Mirage.Graphics.AbilityGraphics
{
    public class PlayBoltEffect : PlayAbilityEffect
    {
		public PathTypes pathTypes;

		[SerializeField] Ease pathEase = Ease.InExpo;

		/// <summary>
		/// The caller must yield this for the timing to hold: with delay 0.3 and duration 0.5, the
		/// end trigger fires about 0.8 s after the call.
		/// </summary>
		public IEnumerator TriggerStartEffectRoutine(Vector3 startPosition, Vector3 targetPosition, float delay = 0.3f, float duration = 0.5f, float height = 2)
        {
			yield return new WaitForSeconds(delay);
			PlayStartTrigger();
			switch (pathTypes)
			{
				case PathTypes.BoardToBoardStraight:
					yield return BoardToBoardStraigth(targetPosition, duration);
					break;
				case PathTypes.BoardToBoardCurved:
					yield return BoardToBoardCurved(targetPosition, duration, height);
					break;
				case PathTypes.BoardToInterfaceStraight:
					break;
				case PathTypes.InterfaceToBoardStraight:
					break;
			}
			PlayEndTrigger();
			Routine.Start(WaitForDespawn());
		}

		IEnumerator BoardToBoardStraigth(Vector3 targetPosition, float duration)
		{
			Sequence projectilefire = DOTween.Sequence();
			// Append returns the sequence, so this ease applies to the whole single-tween
			// sequence.
			projectilefire.Append(transform.DOMove(targetPosition, duration)).SetEase(pathEase);
			projectilefire.Play();

			yield return projectilefire.WaitForCompletion();
		}

		IEnumerator BoardToBoardCurved(Vector3 targetPosition, float duration, float height)
		{
			Sequence projectilefire = DOTween.Sequence();

			// Y rises to the world height in the first half of duration and falls to the target Y
			// in the second half. X and Z are inserted at time 0 and run the full duration, so
			// duration 0.5 gives 0.25 s up and 0.25 s down.
			projectilefire.Append(transform.DOMoveY(height, duration * 0.5f)).SetEase(Ease.OutCubic);
			projectilefire.Append(transform.DOMoveY(targetPosition.y, duration * 0.5f)).SetEase(Ease.InCubic);
			projectilefire.Insert(0, transform.DOMoveX(targetPosition.x, duration)).SetEase(pathEase);
			projectilefire.Insert(0, transform.DOMoveZ(targetPosition.z, duration)).SetEase(pathEase);
			projectilefire.Play();
			
			yield return projectilefire.WaitForCompletion();
		}

		public enum PathTypes
		{
			BoardToBoardStraight,
			BoardToBoardCurved,
			BoardToInterfaceStraight,
			InterfaceToBoardStraight
		}
	}
}

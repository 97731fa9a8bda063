/*
 * Plays the match-result step. It pauses the music, starts two audio contexts and the result
 * animation, and only after 0.7 s begins waiting for the player's input. Hiding plays the hide
 * animation and waits a fixed 0.5 s.
 */
using System.Collections;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Audio;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public class MatchResultGUI : BaseRewardGUI
	{
		private ServiceReference<IMusicService> musicService;


		[SerializeField] private AudioContext matchResultAudio;
		[SerializeField] private AudioContext matchResultTune;

		[SerializeField]
		private EndScreenAnimatorControllerSubPrefab matchResultAnimation;

		public override IEnumerator ShowEnumerator()
		{
			this.musicService.Reference.PauseMusic();

			this.matchResultAudio.Play();
			this.matchResultTune.Play();
			this.matchResultAnimation.Instance.Show();

			float duration = 0.7f;

			yield return new WaitForSeconds(duration);

			yield return WaitForUserInput();
		}

		public override IEnumerator HideEnumerator()
		{
			this.matchResultAnimation.Instance.Hide();

			float duration = 0.5f;
			yield return new WaitForSeconds(duration);
		}
	}
}

/*
 * Keeps one music track and one ambient track playing through the audio service, and switches them
 * when game states are entered and environments load. Initialize has to be called once before any
 * switching happens. It moves the object to the scene root and keeps it across scene loads. It
 * then hooks four events: menu entry plays menu music, gameplay entry plays battle music, a
 * finished environment load plays that board's ambient, and game over stops the ambient. Each play
 * call first stops the context it replaces.
 */
using UnityEngine;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.StateMachine.Game;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Audio
{
	public class MusicManager : MonoBehaviour, IMusicService
	{
		[SerializeField, Header("Music AudioContexts")] AudioContext mainMenuMusic;
		[SerializeField] AudioContext battleMusic;

		/// <summary>
		/// Indexed by the integer value of BoardLayout. An empty slot means that layout has no
		/// ambient.
		/// </summary>
		[SerializeField, Header("Ambient AudioContexts"), Framework.Attributes.EnumAsIndex(typeof(BoardLayout))]
		AudioContext[] ambients;

		ServiceReference<IAudioService> audioManager;
		ServiceReference<GameStateMachine> stateMachine;

		AudioPlayer musicPlayer;
		AudioContext currentMusic;

		AudioPlayer ambientPlayer;
		AudioContext currentAmbient;

		public void Initialize()
		{
			// DontDestroyOnLoad only keeps root objects, so the object is detached from any parent
			// first.
			gameObject.transform.SetParent(null);
			DontDestroyOnLoad(gameObject);

			stateMachine.Reference.GetState<MenuGameState>().OnEnterEvent += PlayMenuMusic;
			stateMachine.Reference.GetState<GameplayState>().OnEnterEvent += PlayGameMusic;

			EnvironmentLoader.onLoadedCallBack += PlaySceneAmbient;

			stateMachine.Reference.GetState<GameOverGameState>().OnEnterEvent += StopAmbient;
		}

		public void PlayMusic(AudioContext context, double delay = 0)
		{
			if (currentMusic != null)
			{
				audioManager.Reference.StopPlayingSound(currentMusic);
			}

			currentMusic = context;
			// The returned player is kept for PauseMusic and ResumeMusic. The context is kept so
			// the next PlayMusic can stop it.
			musicPlayer = audioManager.Reference.PlaySound(context, 0);
		}

		public void PlaySceneAmbient(BoardLayout board)
		{
			// A layout outside the array or with an empty slot does nothing, so the current
			// ambient keeps playing.
			if ((int)board >= 0 && (int)board < ambients.Length && ambients[(int)board] != null)
			{
				PlayAmbient(ambients[(int)board], 0);
			}
		}

		public void PlayAmbient(AudioContext context, double delay = 0)
		{
			if (currentAmbient != null)
			{
				audioManager.Reference.StopPlayingSound(currentAmbient);
			}

			currentAmbient = context;
			ambientPlayer = audioManager.Reference.PlaySound(context, 0);
		}

		public void StopAmbient()
		{
			if (currentAmbient != null)
			{
				audioManager.Reference.StopPlayingSound(currentAmbient);
			}
			// Only the player handle is cleared. currentAmbient stays set, so a later PlayAmbient
			// asks the audio service to stop it again.
			ambientPlayer = null;
		}

		private void PlayMenuMusic()
		{
			PlayMusic(mainMenuMusic, 0);
		}

		private void PlayGameMusic()
		{
			PlayMusic(battleMusic, 0);
		}

		public void PauseMusic()
		{
			// Does nothing until some music has been played.
			if (musicPlayer != null)
			{
				musicPlayer.Pause();
			}
		}

		public void ResumeMusic()
		{
			if (musicPlayer != null)
			{
				musicPlayer.Resume();
			}
		}

		private void StopMusic()
		{
			if (currentMusic != null)
			{
				audioManager.Reference.StopPlayingSound(currentMusic);
			}
			musicPlayer = null;
		}
	}
}

/*
 * Shows a background texture on both the skybox and an overlay material, and crossfades to each
 * newly requested background over 0.3 seconds. Requests are queued and played one after another,
 * so a quick series of changes still fades through every entry. Start swaps the scene skybox for a
 * private copy and sets it again whenever the active scene changes. Board layouts are mapped to
 * stage backgrounds before they are queued.
 */
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Framework.Attributes;
using UnityEngine;
using Board = Pelsara.Mirage.Client.Board;

namespace Pelsara.Mirage.Camera
{
	public class BackgroundController: MonoBehaviour
	{
		/// <summary>
		/// Indexed by the integer value of the Background enum.
		/// </summary>
		[EnumAsIndex(typeof(Background))]
		[SerializeField] Texture[] backgrounds;
		[SerializeField] Material originalOverlay;

		Material overlay;
		Background activeBackground;
		Queue<Background> animationQueue = new Queue<Background>();

		Material skybox;
		bool isPlaying = false;

		public Material Overlay
		{
			get
			{
				if(overlay == null)
				{
					// Copied lazily so texture and _Blend changes never touch the shared material
					// asset.
					overlay = new Material(originalOverlay);
				}
				return overlay;
			}
		}

		void Start()
		{
			// A copy is used so that tweening _Blend does not modify the skybox asset.
			skybox = new Material(RenderSettings.skybox);
			RenderSettings.skybox = skybox;
			Overlay.SetTexture("_Overlay", backgrounds[(int)activeBackground]);
			skybox.mainTexture = backgrounds[(int)activeBackground];

			UnityEngine.SceneManagement.SceneManager.activeSceneChanged += (scene, toscene) =>
			{
				// Puts the copy back as the active skybox after each active-scene change.
				RenderSettings.skybox = skybox;
			};
		}

		public void SetBackground(Background background)
		{
			activeBackground = background;
			AddToQueue(background);
		}

		public void SetBackground(Board.BoardLayout boardLayout)
		{
			// A layout not listed here leaves activeBackground unchanged, and the previous
			// background is queued again.
			switch (boardLayout)
			{
				case Board.BoardLayout.Neutral_4x5:
				case Board.BoardLayout.Neutral_4x4:
					activeBackground = Background.StageNeutral;
					break;
				case Board.BoardLayout.Preserve:
				case Board.BoardLayout.Preserve_4x4:
					activeBackground = Background.StagePreserve;
					break;
				case Board.BoardLayout.Swarm:
				case Board.BoardLayout.Swarm_4x4:
					activeBackground = Background.StageRush;
					break;
				case Board.BoardLayout.Besiege:
				case Board.BoardLayout.Besiege_4x4:
					activeBackground = Background.StageBesiege;
					break;
				case Board.BoardLayout.Counter:
				case Board.BoardLayout.Counter_4x4:
					activeBackground = Background.StageFlood;
					break;
			}
			AddToQueue(activeBackground);

		}

		void AddToQueue(Background background)
		{
			animationQueue.Enqueue(background);
			// If a fade is already running, its OnComplete calls PlayQueue, which picks up this
			// entry.
			if (!isPlaying)
			{
				PlayQueue();
			}
		}

		void PlayQueue()
		{
			if(animationQueue.Count == 0)
			{
				// Clearing the flag lets the next AddToQueue start playback again.
				isPlaying = false;
				return;
			}
			isPlaying = true;
			PlayItem(animationQueue.Dequeue());
		}

		void PlayItem(Background background)
		{
			activeBackground = background;
			// The current texture is copied into the blend slots before the new one is assigned,
			// so the shaders have both while _Blend runs from 1 to 0.
			Overlay.SetTexture("_OverlayBlend", skybox.mainTexture);
			skybox.SetTexture("_MainTexBlend", skybox.mainTexture);
			Overlay.SetTexture("_Overlay", backgrounds[(int)background]);
			skybox.mainTexture = backgrounds[(int)background];

			skybox.SetFloat("_Blend", 1.0f);
			skybox.DOFloat(0.0f, "_Blend", 0.3f);

			Overlay.SetFloat("_Blend", 1.0f);
			// Only the overlay tween continues the queue. The skybox tween has the same 0.3-second
			// duration.
			Overlay.DOFloat(0.0f, "_Blend", 0.3f).OnComplete(PlayQueue);
		}
	}
}

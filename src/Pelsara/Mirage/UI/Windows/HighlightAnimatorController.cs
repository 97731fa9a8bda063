/*
 * Plays a fuse highlight for a collection card. It shows the frame that matches the card's type,
 * starts the matching stat particles and fires an animator trigger. Setup must run before
 * PlayFuse, which reads the card's type. UpdateCardLevel stops the particles and hands control
 * back through the callback stored by PlayFuse.
 */
using Pelsara.Framework.Animations;
using Pelsara.Framework.Attributes;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;
using System;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows
{
	public class HighlightAnimatorController : MonoBehaviour
	{
		#region Variables

		[SerializeField]
		private Animator highlightAnimator;

		[SerializeField]
		[AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string highlightTrigger;

		[SerializeField]
		private GameObject simpleCardGameObject;

		[SerializeField]
		private GameObject healthCardGameObject;

		[SerializeField]
		private GameObject healthSpeedGameObject;
		[SerializeField]
		private ParticleSystem[] manaParticleSystems;

		[SerializeField]
		private ParticleSystem[] healthParticleSystems;

		[SerializeField]
		private ParticleSystem[] speedParticleSystems;

		[SerializeField]
		[EnumAsIndex(typeof(Rarity))]
		private ParticleSystem[] cardLevelParticleSystems;

		[SerializeField]
		private Vector3[] levelPositioning;

		private CollectionCard card;	// collectionCard that will be replaced
		private Action cardReadyTobeReplacedCallback;

		#endregion


		#region Public Methods
		public void Setup(CollectionCard targetCard)
		{
			card = targetCard;
		}

		public void PlayFuse(Action onCardReadyToBeReplaced)
		{
			cardReadyTobeReplacedCallback = onCardReadyToBeReplaced;

			// All three frames are hidden first, so only the one for this card's type ends up
			// visible.
			simpleCardGameObject.SetActive(false);
			healthCardGameObject.SetActive(false);
			healthSpeedGameObject.SetActive(false);

			// Mana particles play for every card type. The switch adds health for buildings, and
			// health plus speed for units and any other type.
			ToggleParticles(manaParticleSystems, true);

			switch (card.CardType)
			{
				case CardType.Spell:
					simpleCardGameObject.SetActive(true);
					break;

				case CardType.Building:
					healthCardGameObject.SetActive(true);
					ToggleParticles(healthParticleSystems, true);
					break;

				case CardType.Unit:
				default:
					healthSpeedGameObject.SetActive(true);
					ToggleParticles(healthParticleSystems, true);
					ToggleParticles(speedParticleSystems, true);
					break;
			}

			highlightAnimator.SetTrigger(highlightTrigger);
		}

		private void ToggleParticles(ParticleSystem[] particles, bool isOn)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				var ps = particles[i];
				if (isOn)
				{
					// Passing true also plays or stops child particle systems.
					ps.Play(true);
				}
				else
				{
					ps.Stop(true);
				}
			}
		}

		public void UpdateCardLevel()
		{
			//particles
			ToggleParticles(healthParticleSystems, false);
			ToggleParticles(manaParticleSystems, false);
			ToggleParticles(speedParticleSystems, false);

			// Cleared after the call, so one PlayFuse triggers the callback once.
			cardReadyTobeReplacedCallback.Dispatch();
			cardReadyTobeReplacedCallback = null;
		}

		#endregion
	}
}

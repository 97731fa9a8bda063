/*
 * Turns a card's potential steps into pooled sprites laid on the board grid. The constructor walks
 * every sequence and sends each step, by its exact runtime type, to the movement or attack
 * handler, which picks a sprite kind from the step's place in its sequence and its neighbours.
 * CreateSprite swaps in the uncertain variant where needed, spawns the sprite over the tile and
 * records it, so SetOpacity and Destroy can act on every spawned visual.
 */
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.UI.Scene.Feedforward
{
	public class FeedforwardVisualizer
	{
		/// <summary>
		/// Lifts each sprite slightly above the tile's world position so it sits over the board
		/// surface.
		/// </summary>
		private const float HEIGHT_OFFSET = 0.011f;
		private const int SPRITE_TYPE_SEPARATION = 10;
		private const int SPRITE_UNCERTAIN_VARIANT_OFFSET = 1;

		private ServiceReference<IGameService> gameService;
		private ServiceReference<IGrid> grid;

		private List<FeedforwardVisual> feedforwardVisuals = new List<FeedforwardVisual>();

		/// <summary>
		/// Keyed by the exact runtime type; a step whose GetType has no entry, including a subclass
		/// of a listed type, makes CreateSequenceVisuals throw KeyNotFoundException.
		/// </summary>
		private Dictionary<Type, StepVisualizerBase> stepTypeToVisualizers;

		public FeedforwardVisualizer(PotentialSteps potentialSteps)
		{
			stepTypeToVisualizers = new Dictionary<Type, StepVisualizerBase>
			{
				{ typeof(MovementStep), new StepVisualizer<MovementStep>(VisualizeMovementStep) },
				{ typeof(AttackStep), new StepVisualizer<AttackStep>(VisualizeAttackStep) },

			};

			CreateVisuals(potentialSteps);
		}

		private void CreateVisuals(PotentialSteps potentialSteps)
		{
			for (int i = 0; i < potentialSteps.Count; i++)
			{
				CreateSequenceVisuals(potentialSteps[i]);
			}
		}

		private void CreateSequenceVisuals(StepSequence stepSequence)
		{
			for (int i = 0; i < stepSequence.Count; i++)
			{
				Step unitStep = stepSequence[i];
				StepVisualizerBase visualizer = stepTypeToVisualizers[unitStep.GetType()];
				visualizer.Create(unitStep);
			}
		}

		/// <summary>
		/// Directions are compared in board coordinates; when the local player is not the bottom
		/// player the helpers below swap Forward with Back and Left with Right, so IntVector2.Back
		/// then counts as forward.
		/// </summary>
		private bool IsInversed()
		{
			return gameService.Reference.LocalPlayer != gameService.Reference.BottomPlayer;
		}

		private bool IsForward(IntVector2 direction)
		{
			return direction == (IsInversed() ? IntVector2.Back : IntVector2.Forward);
		}

		private bool IsBackward(IntVector2 direction)
		{
			return direction == (IsInversed() ? IntVector2.Forward : IntVector2.Back);
		}

		private bool IsLeft(IntVector2 direction)
		{
			return direction == (IsInversed() ? IntVector2.Right : IntVector2.Left);
		}

		private bool IsRight(IntVector2 direction)
		{
			return direction == (IsInversed() ? IntVector2.Left : IntVector2.Right);
		}

		/// <summary>
		/// A one-step sequence takes the first-step branch; first steps get a building placement
		/// icon for building cards and a move icon otherwise, last steps a move icon, and middle
		/// steps a line chosen from their incoming and outgoing directions.
		/// </summary>
		private void VisualizeMovementStep(MovementStep step)
		{
			var sprite = FeedforwardVisualsPoolType.None;

			if (step.IsFirst)
			{
				CardType cardType = step.Sequence.PotentialSteps.Card.CardType;

				if (cardType == CardType.Building)
				{
					sprite = FeedforwardVisualsPoolType.IconPlaceBuilding;
				}
				else
				{
					sprite = FeedforwardVisualsPoolType.IconMove;
				}
			}
			else if (step.IsLast)
			{
				if (step.Previous is AttackStep)
				{
					sprite = FeedforwardVisualsPoolType.IconMoveNoBottomPotentially;
				}
				else
				{
					sprite = FeedforwardVisualsPoolType.IconMove;
				}
			}
			else
			{
				IntVector2 previousCoordinates = step.Previous.Position;
				IntVector2 coordinates = step.Position;
				IntVector2 incomingDirection = (coordinates - previousCoordinates).Normalized;
				IntVector2 outgoingDirection = incomingDirection;

				if (step.Next != null)
				{
					IntVector2 nextCoordinates = step.Next.Position;
					outgoingDirection = (nextCoordinates - coordinates).Normalized;
				}

				bool isCornerStep = outgoingDirection != incomingDirection;

				// Backward travel, and corners whose incoming direction is not forward, match no
				// branch and pass None on to CreateSprite.
				if (!isCornerStep)
				{
					if (IsForward(incomingDirection))
					{
						sprite = FeedforwardVisualsPoolType.LineStraightUp;
					}
					else if (IsLeft(incomingDirection))
					{
						sprite = FeedforwardVisualsPoolType.LineStraightLeft;
					}
					else if (IsRight(incomingDirection))
					{
						sprite = FeedforwardVisualsPoolType.LineStraightRight;
					}
				}
				else
				{
					if (IsForward(incomingDirection) && IsLeft(outgoingDirection))
					{
						sprite = FeedforwardVisualsPoolType.LineCornerForwardToLeft;
					}
					else if (IsForward(incomingDirection) && IsRight(outgoingDirection))
					{
						sprite = FeedforwardVisualsPoolType.LineCornerForwardToRight;
					}
				}
			}

			CreateSprite(sprite, step.Position, step.IsUncertainToOccur);
		}

		private void VisualizeAttackStep(AttackStep step)
		{
			var sprite = FeedforwardVisualsPoolType.None;

			if (step.IsBaseAttack)
			{
				sprite = FeedforwardVisualsPoolType.IconAttackBase;
			}
			else
			{
				if (step.Previous is AttackStep)
				{
					sprite = FeedforwardVisualsPoolType.IconAttackNoBottomPotentially;
				}
				else
				{
					sprite = FeedforwardVisualsPoolType.IconAttack;
				}
			}

			CreateSprite(sprite, step.Position, step.IsUncertainToOccur);
		}

		/// <summary>
		/// Pool type values that are multiples of SPRITE_TYPE_SEPARATION have their uncertain
		/// variant at the next value: 20 becomes 21, while 21 or 25 is returned unchanged.
		/// </summary>
		private FeedforwardVisualsPoolType GetUncertainSprite(FeedforwardVisualsPoolType sprite)
		{
			int spriteNumber = (int)sprite;

			if (spriteNumber % SPRITE_TYPE_SEPARATION == 0)
			{
				return (FeedforwardVisualsPoolType)(spriteNumber + SPRITE_UNCERTAIN_VARIANT_OFFSET);
			}

			return sprite;
		}

		/// <summary>
		/// Certainty is resolved before spawning, and each spawned member is wrapped and stored in
		/// the list that Destroy despawns from.
		/// </summary>
		private void CreateSprite(FeedforwardVisualsPoolType sprite, IntVector2 coordinates, bool isUncertain = false)
		{
			if (isUncertain)
			{
				sprite = GetUncertainSprite(sprite);
			}

			Vector3 position = grid.Reference.CoordinatesToWorldPosition(coordinates);
			PoolMember poolMember = SimplePool.SpawnType(
				sprite,
				position + Vector3.up * HEIGHT_OFFSET,
				Quaternion.identity);
			feedforwardVisuals.Add(new FeedforwardVisual(poolMember));
		}

		public void SetOpacity(float fraction)
		{
			for (int i = 0; i < feedforwardVisuals.Count; i++)
			{
				feedforwardVisuals[i].SetOpacity(fraction);
			}
		}

		/// <summary>
		/// Despawns every recorded visual and clears the list, so a second call does nothing.
		/// </summary>
		public void Destroy()
		{
			for (int i = 0; i < feedforwardVisuals.Count; i++)
			{
				feedforwardVisuals[i].Despawn();
			}

			feedforwardVisuals.Clear();
		}
	}
}

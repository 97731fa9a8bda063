/*
 * Shows a unit's strength as text with animator triggers, visible only while the strength is at
 * least a minimum. SetStrengthValue and SetMinStrengthValue compare the old and new values against
 * minStrength to pick the spawn, despawn, increase or decrease trigger. UpdatePosition snaps when
 * the indicator is hidden or still at the origin, and otherwise tweens at a constant speed.
 * OnDisable resets the value, position and tween, so a re-enabled instance starts hidden and
 * unplaced.
 */
using Pelsara.Framework.Animations;
using Pelsara.Mirage.Configs.Players;
using UnityEngine;
using DG.Tweening;

namespace Pelsara.Mirage.Graphics
{
    [RequireComponent(typeof(Animator))]
    public class StrengthIndicator : MonoBehaviour
    {
        [SerializeField]
        private Renderer[] renderers;

        [SerializeField]
        private TextMesh textMesh;

        [SerializeField]
        private Material localPlayerMaterial;

        [SerializeField]
        private Material remotePlayerMaterial;

        [SerializeField, AnimatorState]
        private string spawnTrigger;

        [SerializeField, AnimatorState]
        private string despawnTrigger;

        [SerializeField, AnimatorState]
        private string increaseTrigger;

        [SerializeField, AnimatorState]
        private string decreaseTrigger;

        private Tweener followTween;

        private Animator animator;
        private bool spawned;
        private int minStrength;
        private int currentStrength;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Putting the indicator back at the origin is what makes the next UpdatePosition call snap
        /// rather than tween.
        /// </summary>
        private void OnDisable()
        {
            currentStrength = 0;
            transform.position = Vector3.zero;
            spawned = false;
            
            if (followTween != null) 
                followTween.Kill ();
            
            followTween = null;
        }

        private void Spawn()
        {
            animator.SetTrigger(spawnTrigger);

            textMesh.text = currentStrength.ToString();

            spawned = true;
        }

        private void Despawn()
        {
            animator.SetTrigger(despawnTrigger);
            spawned = false;
        }

        private void UpdateVisualsIncrease()
        {
            animator.SetTrigger(increaseTrigger);
            textMesh.text = currentStrength.ToString();
        }

        private void UpdateVisualsDecrease()
        {
            animator.SetTrigger(decreaseTrigger);
            textMesh.text = currentStrength.ToString();
        }

        /// <summary>
        /// Only stores the value while inactive; the show or hide check runs only when the
        /// component is active and enabled.
        /// </summary>
        public void SetMinStrengthValue (int newValue)
        {
            minStrength = newValue;

            if (isActiveAndEnabled)
            {
                if (!spawned && currentStrength >= minStrength)
                    Spawn ();
                else if (spawned && currentStrength < minStrength)
                    Despawn ();
            }
        }

        /// <summary>
        /// With minStrength 2: going from 1 to 3 spawns, 3 to 5 plays increase, 3 to 2 plays
        /// decrease and 5 to 1 despawns. An unchanged value triggers nothing.
        /// </summary>
        public void SetStrengthValue(int newValue)
        {
            var previousValue = currentStrength;
            currentStrength = newValue;

            if (newValue < previousValue)
            {
                if (newValue < minStrength && previousValue >= minStrength)
                {
                    Despawn();
                }
                else if (newValue >= minStrength)
                {
                    UpdateVisualsDecrease();
                }
            }

            if (newValue > previousValue)
            {
                if (newValue >= minStrength && previousValue < minStrength)
                {
                    Spawn();
                }
                else
                {
                    UpdateVisualsIncrease();
                }
            }
        }

        /// <summary>
        /// Snaps while hidden or still at the origin, so a fresh indicator does not slide in from
        /// zero.
        /// </summary>
        public void UpdatePosition (Vector3 position, float moveSpeed = 1.0f)
        {
            if (!spawned || transform.position == Vector3.zero)
            {
                transform.position = position;
            }
            else
            {
                TweenPosition (position, moveSpeed);
            }
        }

        /// <summary>
        /// The duration is distance divided by speed, for example 3 units at 1.5 take 2 s. Any
        /// earlier follow tween is killed so only one drives the position.
        /// </summary>
        private void TweenPosition (Vector3 targetPosition, float moveSpeed)
        {
            if (followTween != null) 
                followTween.Kill ();

            Vector3 startPosition = transform.position;
            float distance = Vector3.Distance (startPosition, targetPosition);

            float duration = distance / moveSpeed;

            followTween = DOTween.To (
                fraction =>
                {
                    transform.position = Vector3.Lerp (startPosition, targetPosition, fraction);
                },
                0.0f, 
                1.0f,
                duration
            ).SetEase (Ease.Linear);
        }

        public void SetPlayerSide (PlayerType playerType)
        {
            SetPlayerColor (playerType);
        }

        /// <summary>
        /// Any player type other than RemotePlayer gets the local material.
        /// </summary>
        private void SetPlayerColor (PlayerType playerType)
        {
            Material material = localPlayerMaterial;

            if (playerType == PlayerType.RemotePlayer)
            {
                material = remotePlayerMaterial;
            }

            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = material;
            }
        }
    }
}

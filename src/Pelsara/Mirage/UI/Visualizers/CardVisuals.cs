/*
 * Root visual for one card: it holds the card's size and availability, and it fans changes to
 * either out to every IOnCardVisualsChange component beneath it. It forwards comparisons to every
 * IShowCardDifferences component. Pointer and drag input is raised again as C# events; a drag
 * event with no subscriber bubbles to the nearest ancestor handler instead. Instances come from
 * and return to VisualsManager, and they are placed either at once through ShowAt or by tweening
 * through AnimateTo, which can tilt the card while it moves.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Graphics;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.UI.Visualizers
{
	public class CardVisuals : DataVisualizer<IVisualizableAsCard>, IBeginDragHandler, IDragHandler, IEndDragHandler,
		IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
	{
		/// <summary>
		/// None means no size chosen: art children load nothing for it, and ShowAt and AnimateTo
		/// read it as keeping the current size.
		/// </summary>
		public enum Size
		{
			None = 0,
			Small = 1,
			Big = 2
		}

		public event Action<CardVisuals, PointerEventData> OnBeginDragEvent;
		public event Action<CardVisuals, PointerEventData> OnBeginDragDownEvent;
		public event Action<CardVisuals, PointerEventData> OnDragEvent;
		public event Action<CardVisuals, PointerEventData> OnEndDragEvent;
		public event Action<CardVisuals, PointerEventData> OnPointerClickEvent;
		public event Action<CardVisuals, PointerEventData> OnPointerDownEvent;
		public event Action<CardVisuals, PointerEventData> OnPointerUpEvent;

		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private CardVisualization.OutlineDisplay outline;

		public CardVisualization.OutlineDisplay Outline => outline;
		public Size CurrentSize => currentSize;
		public float Alpha => canvasGroup.alpha;
		public bool AvailableGraphics => availableGraphics;

		/// <summary>
		/// Both arrays are filled once in OnCreate, inactive children included, and reused for
		/// every later dispatch.
		/// </summary>
		private global::Scripts.Implementation.Graphics.CardVisualization.IOnCardVisualsChange[] cardVisualsChangeVisualizers;
		private IShowCardDifferences[] differenceVisualizers;

		private ServiceReference<VisualsManager> visualsManager =
			new ServiceReference<VisualsManager>();

		[SerializeField] private float cardAnimationSmoothness = 0.1f;

		private bool availableGraphics = true;
		private Size currentSize = Size.None;
		private Sequence animateToParentTween;
		private Routine rotationAnimation;

		protected override void OnCreate()
		{
			// OnCreate runs before DataVisualizer.Create sets up the child visualizers, so
			// children receive this first notification before their own Create.
			cardVisualsChangeVisualizers = GetComponentsInChildren<global::Scripts.Implementation.Graphics.CardVisualization.IOnCardVisualsChange>(true);
			DispatchCardVisualsChange();

			differenceVisualizers = GetComponentsInChildren<IShowCardDifferences>(true);
		}

		protected override void OnReset()
		{
			// Fields are set directly rather than through SetAvailableGraphics or SetGraphicsSize,
			// so children get no notification here. With currentSize back at None, the next
			// SetGraphicsSize with a real size always dispatches.
			availableGraphics = true;
			SetAlpha(1);
			SetInteractable(true);
			currentSize = Size.None;
		}

		protected override void OnRelease()
		{
			if (rotationAnimation != null)
				rotationAnimation.Stop();
		}

		public void SetInteractable(bool interactable)
		{
			// blocksRaycasts follows interactable, so a disabled card also stops catching pointer
			// and drag events.
			canvasGroup.interactable = interactable;
			canvasGroup.blocksRaycasts = interactable;
		}

		public void SetAlpha(float alpha)
		{
			canvasGroup.alpha = alpha;
		}

		public void ShowDifferencesBetween(IVisualizableAsCard other)
		{
			for (int i = 0; i < differenceVisualizers.Length; i++) differenceVisualizers[i].ShowDifferencesBetween(other);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// A click that ends a drag is not reported as a click.
			if (!eventData.dragging) DispatchPointerClickEvent(eventData);
		}

		private void DispatchPointerClickEvent(PointerEventData eventData)
		{
			if (OnPointerClickEvent != null) OnPointerClickEvent(this, eventData);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (OnPointerDownEvent != null) OnPointerDownEvent(this, eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (OnPointerUpEvent != null) OnPointerUpEvent(this, eventData);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			// Downward means the vertical move outweighs the horizontal one: delta (2, -5) gives
			// -5 < -2, which is downward, while (5, -2) is not. With no down subscriber, the drag
			// takes the normal path.
			bool downwards = eventData.delta.y < -Mathf.Abs(eventData.delta.x);
			if (downwards && OnBeginDragDownEvent != null)
				OnBeginDragDownEvent(this, eventData);
			else
				DispatchOnBeginDragEvent(eventData);
		}

		private void DispatchOnBeginDragEvent(PointerEventData eventData)
		{
			if (OnBeginDragEvent != null)
				OnBeginDragEvent(this, eventData);
			else
			{
				// With no subscriber, the search starts at the parent, so the card never handles
				// its own event, and it stops at the first ancestor that implements the handler.
				// Drag and end drag follow the same pattern.
				var currentParent = transform;
				while (currentParent.parent != null)
				{
					currentParent = currentParent.parent;
					var dragHandler = currentParent.GetComponent<IBeginDragHandler>();
					if (dragHandler != null)
					{
						dragHandler.OnBeginDrag(eventData);
						break;
					}
				}
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			DispatchOnDragEvent(eventData);
		}

		private void DispatchOnDragEvent(PointerEventData eventData)
		{
			if (OnDragEvent != null)
				OnDragEvent(this, eventData);
			else
			{
				var currentParent = transform;
				while (currentParent.parent != null)
				{
					currentParent = currentParent.parent;
					var dragHandler = currentParent.GetComponent<IDragHandler>();
					if (dragHandler != null)
					{
						dragHandler.OnDrag(eventData);
						break;
					}
				}
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			DispatchOnEndDragEvent(eventData);
		}

		private void DispatchOnEndDragEvent(PointerEventData eventData)
		{
			if (OnEndDragEvent != null)
				OnEndDragEvent(this, eventData);
			else
			{
				var currentParent = transform;
				while (currentParent.parent != null)
				{
					currentParent = currentParent.parent;
					var dragHandler = currentParent.GetComponent<IEndDragHandler>();
					if (dragHandler != null)
					{
						dragHandler.OnEndDrag(eventData);
						break;
					}
				}
			}
		}

		private void DispatchCardVisualsChange()
		{
			for (int i = 0; i < cardVisualsChangeVisualizers.Length; i++) cardVisualsChangeVisualizers[i].OnCardVisualsChange(this);
		}

		public void SetGraphicsSize(Size size)
		{
			// An unchanged value returns early, so children hear only about real changes;
			// SetAvailableGraphics works the same way.
			if (currentSize == size) return;
			
			currentSize = size;
			DispatchCardVisualsChange();
		}

		public void SetAvailableGraphics(bool available)
		{
			if (availableGraphics == available) return;
			
			availableGraphics = available;
			DispatchCardVisualsChange();
		}

		public CardVisuals Duplicate()
		{
			// The copy is fetched at Small and then given this card's size, so a copy of a card at
			// None stays Small. Parent, local position, rotation and alpha are copied, and only
			// the x scale is used, applied uniformly.
			var visuals = visualsManager.Reference.GetCardVisuals(Item, Size.Small);
			visuals.ShowAt(transform.parent, transform.localPosition, transform.localScale.x, transform.localRotation, false, false, false, currentSize, Alpha);
			return visuals;
		}

		public void ShowAt(Transform parent = null, Vector3 offset = default(Vector3), float scale = 1,
			Quaternion rotation = default(Quaternion), bool keepPosition = false, bool keepScale = false,
			bool keepRotation = false, Size graphicsSize = Size.None, float alpha = 1)
		{
			// Each keep flag leaves that transform part untouched; alpha is always applied.
			if (parent != null) transform.SetParent(parent);
			if (!keepPosition) transform.localPosition = offset;
			if (!keepRotation) transform.localRotation = rotation;
			if (!keepScale) transform.localScale = Vector3.one*scale;
			gameObject.SetActive(true);
			if (graphicsSize != Size.None) SetGraphicsSize(graphicsSize);
			canvasGroup.alpha = alpha;
		}

		public Sequence AnimateTo(float duration, Transform newParent = null, Vector3? offset = null, Vector3? scale = null,
			bool rotationPhysics = true, Size graphicsSize = Size.None, float alpha = 1, Ease ease = Ease.OutQuad)
		{
			if (newParent != null) transform.SetParent(newParent);

			// Killing the earlier sequence stops two AnimateTo calls from tweening the same
			// transform against each other.
			if (animateToParentTween != null)
				animateToParentTween.Kill();
			animateToParentTween = DOTween.Sequence();
			// Move, scale and fade run in parallel over one duration; a null offset or scale means
			// the parent's origin or unit scale.
			animateToParentTween.Join(transform.DOLocalMove(offset ?? Vector3.zero, duration).SetEase(ease));
			animateToParentTween.Join(transform.DOScale(scale ?? Vector3.one, duration).SetEase(ease));
			if (!rotationPhysics) animateToParentTween.Join(transform.DOLocalRotate(Vector3.zero, duration).SetEase(ease));
			animateToParentTween.Join(canvasGroup.DOFade(alpha, duration));
			animateToParentTween.Play();

			// With rotation physics, the card tilts from its own motion. Otherwise the rotation
			// tweens to zero, and any running tilt routine is stopped so it cannot overwrite that
			// tween.
			if (rotationPhysics)
			{
				RotateTransformOnVelocity(duration);
			}
			else if (rotationAnimation != null)
			{
				rotationAnimation.Stop();
			}
			
			if (graphicsSize != Size.None) SetGraphicsSize(graphicsSize);

			return animateToParentTween;
		}

		public void ReleaseVisuals()
		{
			visualsManager.Reference.ReleaseCardVisuals(this);
		}

		private void RotateTransformOnVelocity(float duration)
		{
			// cardSmoothPosition trails the world position through SmoothDamp, and the gap between
			// the two sets the tilt in degrees.
			Vector3 cardSmoothPosition = transform.position;
			Vector3 cardSmoothPositionVelocity = Vector3.zero;

			var timer = Pelsara.Framework.Time.Timer.StartTimer(duration);
			if (rotationAnimation != null)
				rotationAnimation.Stop();
			rotationAnimation = Routine.Update(this, () =>
			{
				cardSmoothPosition = Vector3.SmoothDamp(cardSmoothPosition, transform.position,
					ref cardSmoothPositionVelocity, cardAnimationSmoothness);

				var delta = transform.position - cardSmoothPosition;
				// A gap of (0.5, 0.2) gives Euler angles (-2, 5, 3.5).
				transform.localRotation = Quaternion.Euler(new Vector3(-delta.y*10, delta.x*10, delta.x*7));

				// The routine ends only when the duration has passed and the gap is below 0.1
				// units (squared 0.01); it then snaps the rotation to identity.
				if (timer.IsFinished && delta.sqrMagnitude < 0.01f)
				{
					transform.localRotation = Quaternion.identity;
					rotationAnimation.Stop();
				}
			});
		}
	}
}

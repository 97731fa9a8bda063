/*
 * Drives one UI window's show, focus, unfocus and hide transitions on its GameObject. It tracks a
 * public Shown/Hidden state alongside a finer internal state that guards against repeated Show or
 * Hide calls. Each transition first raises C# events, then calls the matching IOnWindow*
 * interfaces found on child components; these arrays are cached unless dynamicChildContent forces
 * a rescan on every dispatch. Show activates the object and its ancestors before any optional
 * WidgetAnimationController animation, and Hide deactivates only after the hide animation reports
 * back. Open and Close hand the window to IWindowService, waiting until that service is ready,
 * while the WaitFor* methods let callers poll for a target state or register one-shot callbacks.
 */
using System;
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Core.Validation;
using Pelsara.Framework.Enums;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Windows that can be managed through a Window manager, which is created on startup of the game
    /// Windows are layered according to priority, and when the current window has focus all future input events will be redirected to the top of the chain
    /// Only one window can have focus at a time, but there might be windows below that remain visible
    /// Windows are embedded in layers, to position windows according to their content and priority
    /// Windows are grouped together in a chain, which allows windows to share its purpose for the player
    /// </summary>
    public class Window : MonoBehaviour, IWindow, IComparable<Window>
    {
        /// <summary>
        /// Collects editor notes; OnValidate appends one here whenever it overrides the layer.
        /// </summary>
        [SerializeField] protected ValidationMessages validationMessages;
        [SerializeField, WindowIDEditorOptions(CanShowAsReference = false)] private WindowID id;
        [SerializeField, EnumEditorOptions(ShowFindReferencesButton = false, ShowAddButton = false)] private WindowLayer layer;
        [SerializeField, FormerlySerializedAs("canHaveFocus")] 
        private bool canHaveFocus = true;
        [SerializeField, EnumEditorOptions(ShowFindReferencesButton = false, ShowAddButton = false)] private WindowGroup group;
        /// <summary>
        /// When true, Initialize skips caching the listener arrays and every Dispatch* method
        /// rescans the children, so components added after startup still receive callbacks.
        /// </summary>
        [SerializeField, Tooltip("True if you create new children who implement interface events")] private bool dynamicChildContent = false;
        [SerializeField] 
        private bool dispatchInterfaceMethodsToInactiveObjects = true;
        [SerializeField] 
        private bool supportNestedWindows = true;

        /// <summary>
        /// Finer-grained state used by the Show/Hide guards and the WaitFor* methods: it passes
        /// through Showing and Hiding and becomes Focussed on Focus, whereas state only switches
        /// between Shown and Hidden.
        /// </summary>
        private WindowStateInternal windowStateInternal;
        private WindowState state;
        private WidgetAnimationController animationController;
        protected ServiceReference<IWindowService> windowService;
        /// <summary>
        /// Cached listener arrays, filled by Initialize or lazily by the first dispatch of each
        /// kind, and reset to null by ReloadInterfaceImplementations.
        /// </summary>
        private IOnWindowInitialized[] onInitializeInterfaceImplementation;
        private IOnWindowShow[] onShowInterfaceImplementation;
        private IOnWindowShown[] onShownInterfaceImplementation;
        private IOnWindowHide[] onHideInterfaceImplementation;
        private IOnWindowHidden[] onHiddenInterfaceImplementation;
        private IOnWindowFocus[] onFocusInterfaceImplementation;
        private IOnWindowUnfocus[] onUnfocusInterfaceImplementation;
        public event Action<IWindow> OnShowEvent;
        public event Action<IWindow> OnShownEvent;
        public event Action<IWindow> OnHideEvent;
        public event Action<IWindow> OnHiddenEvent;
        public event Action<IWindow> OnFocusEvent;
        public event Action<IWindow> OnUnfocusEvent;
        public event Action<IWindow> OnInitializeEvent;
        /// <summary>
        /// One-shot events behind the WaitFor*(Action) overloads; each is invoked and then cleared,
        /// so a registered callback runs at most once.
        /// </summary>
        private event Action OnNextShownEvent;
        private event Action OnNextHiddenEvent;
        private event Action OnNextFocusEvent;

        /// <summary>
        /// Orders windows by layer, placing layerless windows after all layered ones: a layered
        /// window compared with a layerless one returns -1, so an ascending sort puts it first. As
        /// an explicit implementation it is reached only through IComparable&lt;Window&gt;, such as
        /// the default comparer used by List&lt;Window&gt;.Sort, and it expects other to be
        /// non-null.
        /// </summary>
        int IComparable<Window>.CompareTo(Window other)
        {
            if (layer == null && other.layer == null)
            {
                return 0;
            }

            if (layer == null)
            {
                return 1;
            }

            if (other.layer == null)
            {
                return -1;
            }

            return layer.CompareTo(other.Layer);
        }

        public WindowID ID
        {
            get { return id; }
            set { id = value; }
        }

        public WindowLayer Layer
        {
            get { return layer; }
        }

        public WindowGroup Group
        {
            get { return group; }
        }

        public bool CanHaveFocus
        {
            get { return canHaveFocus; }
        }

        public WindowState State
        {
            get { return state; }
        }

        /// <summary>
        /// A window without a layer reports Ignore; otherwise the layer's own history mode applies.
        /// </summary>
        public virtual LayerHistoryMode HistoryMode
        {
            get
            {
                if (layer == null)
                {
                    return LayerHistoryMode.Ignore;
                }

                return layer.HistoryMode;
            }
        }

        /// <summary>
        /// Prepares the window for Show and Hide: it caches the listener arrays unless
        /// dynamicChildContent is set, fetches the optional animation controller that Show and Hide
        /// null-check, applies the layer's canvas order, and lets child IWindowEventListeners
        /// register against this window.
        /// </summary>
        public void Initialize()
        {
            if (!dynamicChildContent)
            {
                onInitializeInterfaceImplementation = LoadInterfaceImplementations<IOnWindowInitialized>();
                onShowInterfaceImplementation = LoadInterfaceImplementations<IOnWindowShow>();
                onShownInterfaceImplementation = LoadInterfaceImplementations<IOnWindowShown>();
                onHideInterfaceImplementation = LoadInterfaceImplementations<IOnWindowHide>();
                onHiddenInterfaceImplementation = LoadInterfaceImplementations<IOnWindowHidden>();
                onFocusInterfaceImplementation = LoadInterfaceImplementations<IOnWindowFocus>();
                onUnfocusInterfaceImplementation = LoadInterfaceImplementations<IOnWindowUnfocus>();
            }

            animationController = GetComponent<WidgetAnimationController>();
            SetCanvasSortOrder();
            RegisterListeners();
        }

        /// <summary>
        /// Only clears the caches; the next dispatch of each kind rescans the children, so call
        /// this after adding or removing listener components while dynamicChildContent is false.
        /// </summary>
        public void ReloadInterfaceImplementations()
        {
            onInitializeInterfaceImplementation = null;
            onShowInterfaceImplementation = null;
            onShownInterfaceImplementation = null;
            onHideInterfaceImplementation = null;
            onHiddenInterfaceImplementation = null;
            onFocusInterfaceImplementation = null;
            onUnfocusInterfaceImplementation = null;
        }

        private void SetCanvasSortOrder()
        {
            if (layer != null)
            {
                var canvas = GetComponent<Canvas>();
                if (canvas != null)
                {
                    // A nested Canvas ignores its own sortingOrder unless overrideSorting is set,
                    // so both are written to let the layer's Order decide draw order.
                    canvas.overrideSorting = true;
                    canvas.sortingOrder = layer.Order;
                }
            }
        }

        private void RegisterListeners()
        {
            // true includes inactive children, so listeners on currently hidden parts of the
            // window still register.
            var listeners = GetComponentsInChildren<IWindowEventListener>(true);
            for (int i = 0; i < listeners.Length; i++)
            {
                listeners[i].RegisterEvents(this);
            }
        }

        /// <summary>
        /// Example: when Show is called twice in a row, the second call sees Showing and returns
        /// without ever running its callback.
        /// </summary>
        public void Show(Action callback = null)
        {
            // Relies on the enum order: any internal state at or past Showing means a show is
            // underway or finished, and the call is ignored.
            if (windowStateInternal >= WindowStateInternal.Showing)
            {
                return;
            }

            // Set before ShowSelf runs, so a Show issued during activation or animation is
            // ignored.
            windowStateInternal = WindowStateInternal.Showing;

            ShowSelf(() => { AfterShowSelf(callback); });
        }

        private void AfterShowSelf(Action callback)
        {
            DispatchOnShowEvent();
            
            // Without a controller the window becomes Shown synchronously within this call.
            if (animationController != null)
            {
                if (animationController.WaitForCompletion)
                {
                    // The caller's callback is deferred until the animation finishes and the
                    // window is Shown.
                    animationController.Show(() => { ShowAnimationCallback(callback); });
                }
                else
                {
                    // Here the caller's callback runs at once, before the animation ends and
                    // before the state becomes Shown.
                    animationController.Show(() => { ShowAnimationCallback(null); });
                    callback?.Invoke();
                }
            }
            else
            {
                ShowAnimationCallback(callback);
            }
        }

        /// <summary>
        /// Overridable activation step; an override must invoke callback, otherwise the Show
        /// events, the animation and the Shown state never happen.
        /// </summary>
        protected virtual void ShowSelf(Action callback)
        {
            gameObject.SetActive(true);

            // Ancestors are activated too, because a GameObject stays inactive in the hierarchy
            // while any parent is inactive.
            var parent = transform.parent;
            while (parent != null)
            {
                parent.gameObject.SetActive(true);
                parent = parent.parent;
            }

            callback();
        }

        private void ShowAnimationCallback(Action callback)
        {
            // State is updated before listeners run, so a Shown handler that reads State or calls
            // WaitForShown(Action) already sees Shown.
            windowStateInternal = WindowStateInternal.Shown;
            state = WindowState.Shown;
            DispatchOnShownEvent();
            DispatchOnNextShownEvent();
            callback?.Invoke();
        }

        /// <summary>
        /// Unlike Show, Focus has no guard and completes synchronously; it forces the public state
        /// to Shown and the internal state to Focussed, which releases WaitForFocus waiters.
        /// </summary>
        public void Focus(Action callback = null)
        {
            state = WindowState.Shown;
            windowStateInternal = WindowStateInternal.Focussed;
            FocusSelf();
            DispatchOnFocusEvent();
            DispatchOnNextFocusEvent();
            callback?.Invoke();
        }

        protected virtual void FocusSelf()
        {
        }

        [ContextMenu("Unfocus")]
        public void Unfocus(Action callback = null)
        {
            // Leaves both state fields untouched; only the override hook, the event and the
            // interface implementers run.
            UnfocusSelf();
            DispatchOnUnfocusEvent();
            callback?.Invoke();
        }

        protected virtual void UnfocusSelf()
        {
        }

        [ContextMenu("Hide")]
        public void Hide(bool instant = false, Action callback = null)
        {
            // Mirrors the Show guard: internal states at or below Hiding in the enum order mean
            // the window is already hiding or hidden, so the call is ignored.
            if (windowStateInternal <= WindowStateInternal.Hiding)
            {
                return;
            }

            windowStateInternal = WindowStateInternal.Hiding;

            // Hide listeners run while the window is still active and before any animation starts.
            DispatchOnHideEvent();
            
            if (animationController != null)
            {
                // instant is only passed through to the controller; without a controller it has no
                // effect.
                if (animationController.WaitForCompletion)
                {
                    animationController.Hide(instant, () => { HideAnimationCallback(callback); });
                }
                else
                {
                    animationController.Hide(instant, () => { HideAnimationCallback(null); });
                    callback?.Invoke();
                }
            }
            else
            {
                HideAnimationCallback(callback);
            }
        }

        private void HideAnimationCallback(Action callback)
        {
            // Hidden state and events are raised before HideSelf deactivates the GameObject, so
            // hidden listeners still run on active objects.
            state = WindowState.Hidden;
            windowStateInternal = WindowStateInternal.Hidden;
            DispatchOnHiddenEvent();
            DispatchOnNextHiddenEvent();
            HideSelf(callback);
        }

        /// <summary>
        /// Overridable; an override must invoke callback, since when WaitForCompletion is set the
        /// caller's callback is only reached through here.
        /// </summary>
        protected virtual void HideSelf(Action callback)
        {
            gameObject.SetActive(false);
            callback?.Invoke();
        }

        public virtual void DispatchOnWindowInitializedEvent()
        {
            // C# subscribers are notified before interface implementers, the same order every
            // dispatcher below uses.
            OnInitializeEvent?.Invoke(this);

            // Rescans when never cached, after ReloadInterfaceImplementations, or on every call
            // when dynamicChildContent is set. For example, with dynamicChildContent false the
            // first call scans the children and later calls reuse that array.
            if (onInitializeInterfaceImplementation == null || dynamicChildContent)
            {
                onInitializeInterfaceImplementation = LoadInterfaceImplementations<IOnWindowInitialized>();
            }

            var onInterfaces = onInitializeInterfaceImplementation;
            for (int i = 0; i < onInterfaces.Length; i++)
            {
                onInterfaces[i].OnWindowInitialized(this);
            }
        }

        protected virtual void DispatchOnShowEvent()
        {
            OnShowEvent?.Invoke(this);

            if (onShowInterfaceImplementation == null || dynamicChildContent)
            {
                onShowInterfaceImplementation = LoadInterfaceImplementations<IOnWindowShow>();
            }

            var onInterfaces = onShowInterfaceImplementation;
            for (int i = 0; i < onInterfaces.Length; i++)
            {
                onInterfaces[i].OnWindowShow();
            }
        }

        protected virtual void DispatchOnShownEvent()
        {
            OnShownEvent?.Invoke(this);
            
            if (onShownInterfaceImplementation == null || dynamicChildContent)
            {
                onShownInterfaceImplementation = LoadInterfaceImplementations<IOnWindowShown>();
            }

            var onInterfaces = onShownInterfaceImplementation;
            for (int i = 0; i < onInterfaces.Length; i++)
            {
                onInterfaces[i].OnWindowShown();
            }
        }

        protected virtual void DispatchOnNextShownEvent()
        {
            OnNextShownEvent?.Invoke();
            // Cleared after invoking, so each callback queued through WaitForShown(Action) fires
            // only once.
            OnNextShownEvent = null;
        }

        protected virtual void DispatchOnHideEvent()
        {
            OnHideEvent?.Invoke(this);

            if (onHideInterfaceImplementation == null || dynamicChildContent)
            {
                onHideInterfaceImplementation = LoadInterfaceImplementations<IOnWindowHide>();
            }

            var onInterfaces = onHideInterfaceImplementation;
            for (int i = 0; i < onInterfaces.Length; i++)
            {
                onInterfaces[i].OnWindowHide();
            }
        }

        protected virtual void DispatchOnHiddenEvent()
        {
            OnHiddenEvent?.Invoke(this);
            
            if (onHiddenInterfaceImplementation == null || dynamicChildContent)
            {
                onHiddenInterfaceImplementation = LoadInterfaceImplementations<IOnWindowHidden>();
            }

            var onInterfaces = onHiddenInterfaceImplementation;
            for (int i = 0; i < onInterfaces.Length; i++)
            {
                onInterfaces[i].OnWindowHidden();
            }
        }

        protected virtual void DispatchOnNextHiddenEvent()
        {
            OnNextHiddenEvent?.Invoke();
            OnNextHiddenEvent = null;
        }

        protected virtual void DispatchOnFocusEvent()
        {
            OnFocusEvent?.Invoke(this);
            
            if (onFocusInterfaceImplementation == null || dynamicChildContent)
            {
                onFocusInterfaceImplementation = LoadInterfaceImplementations<IOnWindowFocus>();
            }

            var onInterfaces = onFocusInterfaceImplementation;
            for (int i = 0; i < onInterfaces.Length; i++)
            {
                onInterfaces[i].OnWindowFocus();
            }
        }

        protected virtual void DispatchOnNextFocusEvent()
        {
            OnNextFocusEvent?.Invoke();
            OnNextFocusEvent = null;
        }

        protected virtual void DispatchOnUnfocusEvent()
        {
            OnUnfocusEvent?.Invoke(this);
            
            if (onUnfocusInterfaceImplementation == null || dynamicChildContent)
            {
                onUnfocusInterfaceImplementation = LoadInterfaceImplementations<IOnWindowUnfocus>();
            }

            var onInterfaces = onUnfocusInterfaceImplementation;
            for (int i = 0; i < onInterfaces.Length; i++)
            {
                onInterfaces[i].OnWindowUnfocus();
            }
        }
        
        public T[] LoadInterfaceImplementations<T>()
        {
            T[] result;

            if (supportNestedWindows)
            {
                result = this.GetComponentsInChildrenWithLimit<T, Window>(dispatchInterfaceMethodsToInactiveObjects);
            }
            else
            {
                result = GetComponentsInChildren<T>(dispatchInterfaceMethodsToInactiveObjects);
            }

            return result;
        }

        /// <summary>
        /// Unity calls this in the editor when the object loads or an inspector value changes.
        /// </summary>
        protected virtual void OnValidate()
        {
            if (id != null)
            {
                // Keeps layer in step with the WindowID's default whenever one exists; a WindowID
                // without a default leaves the chosen layer alone.
                if (id.DefaultWindowLayer != null && layer != id.DefaultWindowLayer)
                {
                    layer = id.DefaultWindowLayer;
                    validationMessages += "Automatically set layer to WindowID default layer " + layer;
                }
            }
        }

        /// <summary>
        /// Returns immediately either way; if the service is not ready yet, the open is queued
        /// until it reaches Ready, so the window may not be open when this returns.
        /// </summary>
        public IWindow Open()
        {
            if (!windowService.IsReady)
            {
                windowService.WaitForInstance(instance => { instance.Open(this); }, ServiceInstanceState.Ready);
            }
            else
            {
                windowService.Reference.Open(this);
            }

            return this;
        }

        public IWindow Close()
        {
            // Uses the same deferral as Open.
            if (!windowService.IsReady)
            {
                windowService.WaitForInstance(instance => { instance.Close(this); }, ServiceInstanceState.Ready);
            }
            else
            {
                windowService.Reference.Close(this);
            }

            return this;
        }

        public IEnumerator WaitForShown()
        {
            return WaitForState(WindowStateInternal.Shown);
        }

        public IEnumerator WaitForHidden()
        {
            return WaitForState(WindowStateInternal.Hidden);
        }

        public IEnumerator WaitForFocus()
        {
            return WaitForState(WindowStateInternal.Focussed);
        }

        /// <summary>
        /// Polls once per frame and ends only on an exact match. For instance, WaitForShown keeps
        /// waiting while the window is Focussed, because Focus replaces Shown in the internal
        /// state.
        /// </summary>
        private IEnumerator WaitForState(WindowStateInternal state)
        {
            while (windowStateInternal != state)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs callback at once only if the internal state is exactly Shown; otherwise queues it
        /// for the next ShowAnimationCallback, which a Focussed window reaches only after being
        /// hidden and shown again.
        /// </summary>
        public void WaitForShown(Action callback)
        {
            if (windowStateInternal == WindowStateInternal.Shown)
            {
                callback();
                return;
            }

            OnNextShownEvent += callback;
        }

        /// <summary>
        /// Same pattern for Hidden; a queued callback fires from HideAnimationCallback.
        /// </summary>
        public void WaitForHidden(Action callback)
        {
            if (windowStateInternal == WindowStateInternal.Hidden)
            {
                callback();
                return;
            }

            OnNextHiddenEvent += callback;
        }

        /// <summary>
        /// Same pattern for focus; a queued callback fires on the next Focus call.
        /// </summary>
        public void WaitForFocus(Action callback)
        {
            if (windowStateInternal == WindowStateInternal.Focussed)
            {
                callback();
                return;
            }

            OnNextFocusEvent += callback;
        }
    }
}

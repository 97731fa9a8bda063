/*
 * WindowManager gathers Window components (child objects, scene objects or instantiated prefabs)
 * into a dictionary keyed by WindowID, hides them in Awake, registers itself as the
 * IWindowService, and opens the startup windows in Start. Every open and close becomes a command
 * run by a CommandController. The openWindows set and the history stack change as soon as a
 * command is built, before any command runs, so later calls see the intended state rather than the
 * visible one. Once the commands finish, focus moves to the shown, focusable window in the last
 * WindowLayer value that has one.
 */
using UnityEngine;
using System.Collections.Generic;
using Pelsara.Framework.Commands;
using Pelsara.Framework.UserInterface.Commands;
using System;
using System.Linq;

namespace Pelsara.Framework.UserInterface
{
	public class WindowManager : MonoBehaviour, IWindowService
	{
		[SerializeField, Header("Startup Sequence")]
		private bool useStartupWindow = true;
		[SerializeField]
		private WindowID[] startupWindows;

		[SerializeField, Space, Header("Windows")]
		private WindowSearchScope windowSearchScope = WindowSearchScope.InChildren;
		[SerializeField]
		private Window[] windowPrefabs;

		private Window focussedWindow;

		private RectTransform rectTransform;
		private Camera uiCamera;

		/// <summary>
		/// Null until Awake calls InitializeWindows, so every member that reads it must run after
		/// Awake.
		/// </summary>
		private Dictionary<WindowID, Window> windows;
		/// <summary>
		/// Holds windows that have been asked to open, even if their open command is still running;
		/// GetOpenWindows instead checks for WindowState.Shown.
		/// </summary>
		private HashSet<Window> openWindows = new HashSet<Window>();
		private WindowHistory historyStack = new WindowHistory();

		private ICommandService commandService;


		public event Action<IWindow> OnShowWindowEvent;
		public event Action<IWindow> OnHideWindowEvent;
		public event Action<IWindow, IWindow> OnFocusWindowChangedEvent;


		public IWindow FocussedWindow
		{
			get
			{
				return focussedWindow;
			}
		}

		public RectTransform RectTransform
		{
			get
			{
				return rectTransform;
			}
		}

		/// <summary>
		/// Looked up lazily from the first child Canvas. A null worldCamera is not cached, so the
		/// lookup repeats on the next call.
		/// </summary>
		public Camera UICamera
		{
			get
			{
				if (uiCamera == null)
				{
					Canvas canvas = GetComponentInChildren<Canvas>();
					if (canvas == null)
						return null;

					uiCamera = canvas.worldCamera;
				}

				return uiCamera;
			}
		}

		/// <summary>
		/// A fresh list on each call, so sorting or editing it leaves the dictionary untouched.
		/// </summary>
		public List<Window> AllWindows
		{
			get
			{
				return new List<Window>(windows.Values);
			}
		}

		public IList<Window> OpenWindows
		{
			get
			{
				return openWindows.ToList();
			}
		}

		public IList<Window> HistoryStack
		{
			get
			{
				return historyStack.AsList();
			}
		}


		/// <summary>
		/// The command service must exist before anything can open a window. Windows are registered
		/// before the service so that no caller finds the service without windows.
		/// </summary>
		protected virtual void Awake()
		{
			commandService = new CommandController();

			InitializeWindows();
			RegisterService();

			rectTransform = GetComponent<RectTransform>();

			// Make sure windows are not visible
			foreach (Window window in windows.Values)
				window.gameObject.SetActive(false);
		}

		protected virtual void OnDestroy()
		{
			RemoveService();
		}


		protected virtual void RegisterService()
		{
			Core.ServiceLocator.ServiceLocator.Instance.RegisterInstance<IWindowService>(this);
		}

		protected virtual void RemoveService()
		{
			Core.ServiceLocator.ServiceLocator.Instance.Remove<IWindowService>();
		}

		/// <summary>
		/// InChildren passes true and so also finds inactive windows, while FindObjectsOfType for
		/// InScene returns only active ones. None relies on prefabs alone.
		/// </summary>
		private void InitializeWindows()
		{
			windows = new Dictionary<WindowID, Window>();

			List<Window> windowList = new List<Window>();
			Window[] componentedWindows = null;

			switch (windowSearchScope)
			{
				case WindowSearchScope.InChildren:
					componentedWindows = GetComponentsInChildren<Window>(true);
					break;
				case WindowSearchScope.InScene:
					componentedWindows = FindObjectsOfType<Window>();
					break;
				case WindowSearchScope.None:
					break;
				default:
					throw new NotImplementedException("Unknown value: " + windowSearchScope);
			}

			if (componentedWindows != null)
				windowList.AddRange(componentedWindows);

			// Prefab instances come after the windows already found, so when an ID is duplicated
			// the existing window is kept and AddWindow destroys the new instance.
			for (int i = 0; i < windowPrefabs.Length; i++)
				windowList.Add(InstantiateWindow(windowPrefabs[i]));

			AddWindows(windowList);

			windowList.Clear();
		}

		private void AddWindows(List<Window> controllers)
		{
			for (int i = 0; i < controllers.Count; i++)
				AddWindow(controllers[i], false);

			// Sorts once after all windows are added, not once per window.
			SortWindows(AllWindows);
		}

		/// <summary>
		/// A window with a null ID is logged and skipped but not destroyed. A duplicate ID destroys
		/// the incoming window's GameObject. Initialize runs before the window is registered.
		/// </summary>
		private void AddWindow(Window window, bool sort = true)
		{
			if (window.ID == null)
			{
				Debug.LogError("Window has no window ID", window);
				return;
			}

			if (!windows.ContainsKey(window.ID))
			{
				window.Initialize();
				windows.Add(window.ID, window);

				window.OnShowEvent += DispatchOnWindowShow;
				window.OnHideEvent += DispatchOnWindowHide;

				if (sort)
					SortWindows(AllWindows);
			}
			else
			{
				if (Application.isEditor)
					Debug.LogErrorFormat("Window {0} was already in the scene, prefab not instatiated!", window.ID);

				Destroy(window.gameObject);
			}
		}

		private void DispatchInitializedEvents()
		{
			foreach (Window window in windows.Values)
				window.DispatchOnWindowInitializedEvent();
		}

		private void DispatchOnWindowShow(IWindow window)
		{
			if (OnShowWindowEvent != null)
				OnShowWindowEvent(window as Window);
		}

		private void DispatchOnWindowHide(IWindow window)
		{
			if (OnHideWindowEvent != null)
				OnHideWindowEvent(window as Window);
		}

		public void SortWindows(List<Window> windows)
		{
			windows.Sort(WindowHierarchyCompare);

			for (int i = 0; i < windows.Count; i++)
				windows[i].transform.SetSiblingIndex(i);
		}

		/// <summary>
		/// Windows that have a layer sort before those without one, and so get lower sibling
		/// indices and render beneath them. Two windows without a layer keep their current sibling
		/// order.
		/// </summary>
		private int WindowHierarchyCompare(Window one, Window other)
		{
			if (one.Layer == null && other.Layer == null)
				return one.transform.GetSiblingIndex().CompareTo(other.transform.GetSiblingIndex());
			if (one.Layer == null)
				return 1;
			if (other.Layer == null)
				return -1;

			return one.Layer.CompareTo(other.Layer);
		}

		private Window InstantiateWindow(Window prefab)
		{
			var window = Instantiate(prefab);
			// Passing false keeps the prefab's local RectTransform layout instead of preserving
			// its world position.
			window.transform.SetParent(transform, false);

			return window;
		}


		protected virtual void Start()
		{
			// Runs in Start so that every window has been initialized in Awake before the
			// initialized events fire.
			DispatchInitializedEvents();

			if (useStartupWindow)
				for (int i = 0; i < startupWindows.Length; i++)
					Open(startupWindows[i]);
		}


		public IWindow GetWindow(WindowID windowId)
		{
			if (windowId != null && windows.ContainsKey(windowId))
				return windows[windowId];

			return null;
		}

		public WindowType GetWindow<WindowType>(WindowID windowId) where WindowType : class, IWindow
		{
			return GetWindow(windowId) as WindowType;
		}

		// Returns first WindowType!
		public WindowType GetWindow<WindowType>() where WindowType : class, IWindow
		{
			// In debug builds the scan goes on to warn about a second match but still returns the
			// first. "First" means first in dictionary enumeration order.
			WindowType result = null;

			foreach (Window window in windows.Values)
			{
				if (window is WindowType)
				{
					if (Debug.isDebugBuild)
					{
						if (result != null)
						{
							Debug.LogWarning("Selected WindowType is not unique", result as UnityEngine.Object);

							return result;
						}

						result = window as WindowType;
					}
					else
						return window as WindowType;
				}
			}

			return result;
		}


		public List<Window> GetOpenWindows()
		{
			List<Window> list = new List<Window>();

			foreach (Window window in windows.Values)
				if (window.State == WindowState.Shown)
					list.Add(window);

			return list;
		}

		/// <summary>
		/// A window without a layer never closes others. Other open windows are closed when they
		/// are in the same layer, or when they are in a higher-Order layer and neither window's
		/// HistoryMode is Ignore. For example, opening a window in an Order 1 layer closes the open
		/// windows in Order 2 and 3 layers.
		/// </summary>
		private List<Window> FindWindowsToCloseToOpenWindow(Window window)
		{
			List<Window> result = new List<Window>();

			if (window.Layer == null)
				return result;

			foreach (Window openWindow in openWindows)
			{
				if (openWindow != window)
				{
					if (openWindow.Layer == window.Layer)
						result.Add(openWindow);

					if (openWindow.Layer != null && openWindow.Layer.Order > window.Layer.Order
						&& openWindow.HistoryMode != LayerHistoryMode.Ignore && window.HistoryMode != LayerHistoryMode.Ignore)
					{
						result.Add(openWindow);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the first shown window in dictionary order; other shown windows in the same
		/// layer are ignored.
		/// </summary>
		public Window GetActiveWindow(WindowLayer layer)
		{
			foreach (Window window in windows.Values)
				if (window.State == WindowState.Shown && window.Layer == layer)
					return window;

			return null;
		}

		/// <summary>
		/// With no previous focus, the new window is focused at once. Otherwise it is assigned only
		/// inside the Unfocus callback, so the event's second argument is the new window only if
		/// that callback has already run.
		/// </summary>
		private void UpdateFocussedWindow()
		{
			Window window = GetFocussedWindow();

			if (focussedWindow != window)
			{
				Window oldWindow = focussedWindow;

				if (focussedWindow != null)
				{
					focussedWindow.Unfocus(() =>
					{
						focussedWindow = window;

						if (focussedWindow != null)
							focussedWindow.Focus(null);
					});
				}
				else
				{
					focussedWindow = window;

					if (focussedWindow != null)
						focussedWindow.Focus(null);
				}

				DispatchOnFocusWindowChangedEvent(oldWindow, focussedWindow);
			}
		}

		private void DispatchOnFocusWindowChangedEvent(Window oldWindow, Window newWindow)
		{
			if (OnFocusWindowChangedEvent != null)
				OnFocusWindowChangedEvent(oldWindow, newWindow);
		}


		/// <summary>
		/// Every command goes into one queue. Because building a command marks its window open
		/// straight away, later IDs take earlier ones into account: two IDs in the same layer queue
		/// open A, close A, open B.
		/// </summary>
		public virtual void Open(WindowID[] windowIds)
		{
			CommandQueue queue = new CommandQueue();

			for (int i = 0; i < windowIds.Length; i++)
			{
				ICommand command = CreateOpenCommand(windowIds[i]);

				if (command != null)
					queue.AddCommand(command);
			}

			ExecuteCommand(queue);
		}

		public virtual IWindow Open(WindowID windowId)
		{
			if (windowId == null)
			{
				Debug.LogError("Tried to open WindowID null");
				return null;
			}

			IWindow iWindow = GetWindow(windowId);

			if (iWindow != null)
				return Open(iWindow);

			return null;
		}

		/// <summary>
		/// A window that is already open, or an IWindow that is not a Window, is returned without
		/// building a command.
		/// </summary>
		public virtual IWindow Open(IWindow iWindow)
		{
			Window window = iWindow as Window;
			if (window == null || openWindows.Contains(window))
				return iWindow;

			ICommand command = CreateOpenCommand(window);
			ExecuteCommand(command);

			return iWindow;
		}

		private ICommand CreateOpenCommand(WindowID windowId)
		{
			Window window = GetWindow(windowId) as Window;

			if (window != null && !openWindows.Contains(window))
				return CreateOpenCommand(window);

			return null;
		}

		private ICommand CreateOpenCommand(Window window)
		{
			// Only one window can be open per layer so if needed close windows in the same layer
			// Time needs to pass before actually opening a new window in a layer with another open window
			List<Window> windowsToClose = FindWindowsToCloseToOpenWindow(window);
			if (windowsToClose.Count > 0)
			{
				CommandQueue queue = new CommandQueue();

				for (int i = 0; i < windowsToClose.Count; i++)
				{
					var nextWindow = windowsToClose[i];
					ICommand closeItemCommand = new CloseWindowCommand(nextWindow);
					queue.AddCommand(closeItemCommand);

					// Removed immediately so that the next open or close treats this window as
					// closed even while its close command is still pending.
					openWindows.Remove(nextWindow);

					// A window in the same layer only leaves the history when the new window ignores history within its layer.
					if (window.Layer == nextWindow.Layer)
					{
						if (window.HistoryMode == LayerHistoryMode.IgnoreInLayer)
						{
							historyStack.RemoveLast(nextWindow);
						}
					}
					else
						historyStack.RemoveLast(nextWindow);
				}

				// Added last so the open runs only after every queued close has finished.
				ICommand openWindowCommand = new OpenWindowCommand(window);
				queue.AddCommand(openWindowCommand);

				openWindows.Add(window);

				// Windows with HistoryMode Ignore are opened but never recorded, so CloseLast and
				// CloseGroup cannot return to them.
				if (window.HistoryMode != LayerHistoryMode.Ignore)
					historyStack.Push(window);

				return queue;
			}
			else
			{
				openWindows.Add(window);
				if (window.HistoryMode != LayerHistoryMode.Ignore)
					historyStack.Push(window);

				return new OpenWindowCommand(window);
			}
		}

		public virtual IWindow Close(WindowID windowId)
		{
			IWindow iWindow = GetWindow(windowId);
			if (iWindow != null)
				return Close(iWindow);

			return null;
		}

		public virtual IWindow Close(IWindow iWindow)
		{
			Window window = iWindow as Window;
			if (window == null || !openWindows.Contains(window))
				return iWindow;

			// Both the set and the history are updated before the command runs, matching the way
			// open commands are built.
			ICommand command = new CloseWindowCommand(window);
			openWindows.Remove(window);
			historyStack.RemoveLast(window);
			ExecuteCommand(command);

			return window;
		}

		/// <summary>
		/// Closes the top history entry and reopens the entry that is now on top. If the history is
		/// then empty, Open receives null and returns null.
		/// </summary>
		public IWindow CloseLast()
		{
			if (historyStack.Peek() == null)
			{
				Debug.LogWarning("Tried to close the last window while the history is empty");

				return null;
			}

			Close(historyStack.Peek());

			return Open(historyStack.Peek());
		}

		/// <summary>
		/// Searches from the end, so only the last occurrence is removed. Returns false when the
		/// item is absent.
		/// </summary>
		private static bool RemoveLast<T>(List<T> list, T item) where T : class
		{
			for (int i = list.Count - 1; i >= 0; i--)
				if (list[i] == item)
				{
					list.RemoveAt(i);

					return true;
				}

			return false;
		}
		
		private Window GetFocussedWindow()
		{
			// Walks the layer values from last to first, so a focusable window in a later layer
			// wins over any in an earlier one.
			for (int i = Enums.Enum<WindowLayer>.Values.Count - 1; i >= 0; i--)
			{
				Window window = GetActiveWindow(Enums.Enum<WindowLayer>.Values[i]);
				if (window != null && window.CanHaveFocus)
					return window;
			}

			return null;
		}

		/// <summary>
		/// A null layer means windows of type T in any layer are returned.
		/// </summary>
		public List<T> GetWindowsOfType<T>(WindowLayer windowLayer = null) where T : class, IWindow
		{
			List<T> list = new List<T>();

			foreach (Window window in windows.Values)
			{
				if (windowLayer != null && window.Layer != windowLayer)
					continue;

				if (window is T)
					list.Add(window as T);
			}

			return list;
		}


		private void ExecuteCommand(ICommand command)
		{
			commandService.AddCommand(command);
			commandService.Execute(true, OnFinishedCommands);
		}

		/// <summary>
		/// The revert queue is cleared and focus recomputed only after the whole batch of commands
		/// has completed.
		/// </summary>
		private void OnFinishedCommands()
		{
			commandService.ClearRevertQueue();
			UpdateFocussedWindow();
		}

		public void CloseGroup(WindowGroup group)
		{
			if (group == null)
			{
				Debug.LogWarning("Tried to close null-group");

				return;
			}

			// Each Close call also removes its window from the history. The window that ends up on
			// top is then reopened, as CloseLast does.
			List<Window> windowStack = historyStack.PeekGroup(group);
			for (int i = 0; i < windowStack.Count; i++)
			{
				Close(windowStack[i]);
			}

			Open(historyStack.Peek());
		}
	}
}

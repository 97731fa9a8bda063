/*
 * Builds a WindowManager by hand with five child windows and checks its rules for opening,
 * closing, history, focus and groups without loading the game scene. Private fields on the windows
 * and the manager are set by reflection while the root is inactive, so the manager finds them in
 * place when it awakes. A single engine tick then lets it finish starting. Each test gets a new
 * hierarchy, which Dispose destroys.
 */
using System;
using System.Reflection;
using Pelsara.Framework.Enums;
using Pelsara.Framework.UserInterface;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	public class WindowManagerTests : IDisposable
	{
		private readonly GameObject root = new GameObject("WindowManager");
		private readonly WindowGroup group = ScriptableObject.CreateInstance<WindowGroup>();
		private readonly Window main;
		private readonly Window shop;
		private readonly Window grouped;
		private readonly Window popup;
		private readonly Window status;
		private readonly WindowManager manager;

		// A manager with its windows as children, as in the game scene: the manager awakes when the object is activated.
		public WindowManagerTests()
		{
			// While the root is inactive, AddComponent does not run the manager's Awake, so the
			// empty startup and prefab arrays can be set first.
			root.SetActive(false);
			main = AddWindow("Default", null, true);
			shop = AddWindow("Default", null, true);
			grouped = AddWindow("Default", group, true);
			// Two windows share the Default layer, the grouped one is also Default, and the popup
			// and status windows sit in their own layers.
			popup = AddWindow("Popup", null, true);
			// The status window is the only one that cannot take focus.
			status = AddWindow("Status", null, false);
			manager = root.AddComponent<WindowManager>();
			SetField(manager, "startupWindows", new WindowID[0]);
			SetField(manager, "windowPrefabs", new Window[0]);
			root.SetActive(true);
			EngineLoop.Tick(0.02f);
		}

		public void Dispose()
		{
			UnityEngine.Object.DestroyImmediate(root);
		}

		[Fact]
		public void OpeningAWindowClosesTheOtherOfItsLayerAndCloseLastReopensIt()
		{
			manager.Open(main.ID);
			manager.Open(shop.ID);
			// Opening shop, in the same layer, hides main and also deactivates its GameObject.
			Assert.Equal(WindowState.Hidden, main.State);
			Assert.False(main.gameObject.activeSelf);
			Assert.Equal(WindowState.Shown, shop.State);

			manager.CloseLast();
			Assert.Equal(WindowState.Hidden, shop.State);
			Assert.Equal(WindowState.Shown, main.State);
			// CloseLast hides shop and shows main again, and main is then the only entry left in
			// the history.
			Assert.Equal(new[] { main }, manager.HistoryStack);
		}

		[Fact]
		public void AWindowInAHigherLayerTakesTheFocusUnlessItCannotHaveIt()
		{
			int mainUnfocused = 0;
			main.OnUnfocusEvent += window => mainUnfocused++;
			manager.Open(main.ID);
			Assert.Same(main, manager.FocussedWindow);

			manager.Open(popup.ID);
			Assert.Same(popup, manager.FocussedWindow);
			// The popup in a higher layer takes the focus. Main gets one unfocus event but stays
			// shown.
			Assert.Equal(1, mainUnfocused);
			Assert.Equal(WindowState.Shown, main.State);

			manager.Close(popup.ID);
			manager.Open(status.ID);
			// The status window cannot have focus, so opening it leaves the focus with main.
			Assert.Same(main, manager.FocussedWindow);
		}

		[Fact]
		public void CloseGroupClosesTheGroupsWindowAndRestoresTheWindowBeforeIt()
		{
			manager.Open(main.ID);
			manager.Open(grouped.ID);

			// Closing the group hides its window, shows main again and gives main the focus.
			manager.CloseGroup(group);
			Assert.Equal(WindowState.Hidden, grouped.State);
			Assert.Equal(WindowState.Shown, main.State);
			Assert.Same(main, manager.FocussedWindow);
		}

		private Window AddWindow(string layerName, WindowGroup windowGroup, bool canHaveFocus)
		{
			GameObject windowObject = new GameObject(layerName + "Window");
			windowObject.transform.SetParent(root.transform, false);
			Window window = windowObject.AddComponent<Window>();
			window.ID = ScriptableObject.CreateInstance<WindowID>();
			// Looks up the layer by the name given.
			SetField(window, "layer", Enum<WindowLayer>.GetEnumItemByName(layerName));
			SetField(window, "group", windowGroup);
			SetField(window, "canHaveFocus", canHaveFocus);
			return window;
		}

		private static void SetField(object target, string name, object value)
		{
			// Only private instance fields are searched.
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}

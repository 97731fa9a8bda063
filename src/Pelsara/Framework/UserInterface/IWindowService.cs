/*
 * Window service contract that opens windows by ID, instance or ID array and closes them by ID,
 * instance, last or group. It finds windows by ID or type and exposes the focused window, the open
 * windows, a RectTransform and the UI camera, plus show, hide and focus-change events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
	public interface IWindowService
	{
		event Action<IWindow> OnShowWindowEvent;
		event Action<IWindow> OnHideWindowEvent;
		event Action<IWindow, IWindow> OnFocusWindowChangedEvent;

		IWindow FocussedWindow { get; }

		RectTransform RectTransform { get; }

		Camera UICamera { get; }

		IList<Window> OpenWindows { get; }

		IWindow Open(WindowID windowId);

		IWindow Open(IWindow window);

		void Open(WindowID[] windowIds);

		IWindow Close(WindowID windowId);

		IWindow Close(IWindow window);

		IWindow CloseLast();

		void CloseGroup(WindowGroup group);

		IWindow GetWindow(WindowID windowId);

		WindowType GetWindow<WindowType>(WindowID windowId) where WindowType : class, IWindow;

		WindowType GetWindow<WindowType>() where WindowType : class, IWindow;
	}
}

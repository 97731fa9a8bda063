/*
 * Window contract: its ID and layer, seven events that each carry an IWindow, and Open and Close
 * methods that each return an IWindow.
 */
using System;

namespace Pelsara.Framework.UserInterface
{
    public interface IWindow
    {
        WindowID ID { get; }

        WindowLayer Layer { get; }

        event Action<IWindow> OnShowEvent;
        event Action<IWindow> OnShownEvent;
        event Action<IWindow> OnHideEvent;
        event Action<IWindow> OnHiddenEvent;
        event Action<IWindow> OnFocusEvent;
        event Action<IWindow> OnUnfocusEvent;
        event Action<IWindow> OnInitializeEvent;

        IWindow Open();

        IWindow Close();
    }
}

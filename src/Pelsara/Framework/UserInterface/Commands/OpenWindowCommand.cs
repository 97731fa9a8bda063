/*
 * Wraps a window as a reversible command: Execute shows it and Revert hides it again. Each passes
 * the caller's callback to the window so the caller learns when the call completes.
 */
using System;
using Pelsara.Framework.Commands;

namespace Pelsara.Framework.UserInterface.Commands
{
    /// <summary>
    /// Command to open a window
    /// </summary>
    public class OpenWindowCommand : ICommand
    {
        private Window window;

        public OpenWindowCommand(Window window)
        {
            this.window = window;
        }

        public void Execute(Action callback)
        {
            window.Show(callback);
        }

        public void Revert(Action callback)
        {
            window.Hide(false, callback);
        }
    }
}

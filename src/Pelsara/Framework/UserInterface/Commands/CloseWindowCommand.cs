/*
 * Wraps a window as a reversible command: Execute hides it and Revert shows it again. Each passes
 * the caller's callback to the window so the caller learns when the call completes.
 */
using System;
using Pelsara.Framework.Commands;

namespace Pelsara.Framework.UserInterface.Commands
{
    /// <summary>
    /// Command to close a window
    /// </summary>
    public class CloseWindowCommand : ICommand
    {
        private Window window;

        public CloseWindowCommand(Window window)
        {
            this.window = window;
        }

        public void Execute(Action callback)
        {
            window.Hide(false, callback);
        }

        public void Revert(Action callback)
        {
            window.Show(callback);
        }
    }
}

/*
 * Keeps an ordered record of windows with the newest last. Push skips a window that is already on
 * top, RemoveLast drops only that window's most recent entry, and PeekGroup collects the distinct
 * windows of one group, newest first.
 */
using System.Collections.Generic;

namespace Pelsara.Framework.UserInterface
{
    public class WindowHistory
    {
        private List<Window> history = new List<Window>();

        public void Push(Window window)
        {
            if (history.Count > 0 && history[history.Count - 1] == window)
            {
                return;
            }

            history.Add(window);
        }

        /// <summary>
        /// Example: for history A, B, A, RemoveLast(A) leaves A, B; a window that is not present is
        /// ignored.
        /// </summary>
        public void RemoveLast(Window window)
        {
            for (int i = history.Count - 1; i >= 0; i--)
            {
                if (history[i] == window)
                {
                    history.RemoveAt(i);
                    break;
                }
            }
        }

        public Window Peek()
        {
            if (history.Count == 0)
            {
                return null;
            }

            var current = history[history.Count - 1];
            return current;
        }

        public List<Window> PeekGroup(WindowGroup group)
        {
            var result = new List<Window>();

            if (group == null)
            {
                return result;
            }

            for (int i = history.Count - 1; i >= 0; i--)
            {
                if (history[i].Group == group && !result.Contains(history[i]))
                {
                    result.Add(history[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the live list, so changes made through it alter this history.
        /// </summary>
        public IList<Window> AsList()
        {
            return history;
        }
    }
}

/*
 * Two-value window state: Hidden or Shown.
 */
namespace Pelsara.Framework.UserInterface
{
    public enum WindowState
    {
        Hidden,
        Shown
    }
}

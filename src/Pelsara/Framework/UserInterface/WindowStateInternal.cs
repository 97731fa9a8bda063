/*
 * Finer window state that adds Hiding, Showing and Focussed; Hidden is zero.
 */
namespace Pelsara.Framework.UserInterface
{
    public enum WindowStateInternal
    {
        Hidden = 0,
        Hiding,
        Showing,
        Shown,
        Focussed
    }
}

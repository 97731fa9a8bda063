/*
 * Two choices, Shown and Focussed, naming when something is interactible.
 */
namespace Pelsara.Framework.UserInterface
{
    public enum InteractibleWhen
    {
        Shown,
        Focussed
    }
}

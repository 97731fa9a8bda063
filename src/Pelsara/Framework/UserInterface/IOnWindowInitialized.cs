/*
 * Contract with one method, OnWindowInitialized, taking the Window concerned.
 */
namespace Pelsara.Framework.UserInterface
{
    public interface IOnWindowInitialized
    {
        void OnWindowInitialized(Window window);
    }
}

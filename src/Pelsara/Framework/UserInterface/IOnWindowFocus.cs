/*
 * Contract with a single parameterless OnWindowFocus method returning nothing.
 */
namespace Pelsara.Framework.UserInterface
{
    public interface IOnWindowFocus
    {
        void OnWindowFocus();
    }
}

/*
 * Contract with a single parameterless OnWindowShown method returning nothing.
 */
namespace Pelsara.Framework.UserInterface
{
    public interface IOnWindowShown
    {
        void OnWindowShown();
    }
}

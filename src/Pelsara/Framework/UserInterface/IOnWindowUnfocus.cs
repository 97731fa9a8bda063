/*
 * Contract with a single parameterless OnWindowUnfocus method returning nothing.
 */
namespace Pelsara.Framework.UserInterface
{
    public interface IOnWindowUnfocus
    {
        void OnWindowUnfocus();
    }
}

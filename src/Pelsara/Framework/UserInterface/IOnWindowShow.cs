/*
 * Contract with a single parameterless OnWindowShow method returning nothing.
 */
namespace Pelsara.Framework.UserInterface
{
    public interface IOnWindowShow
    {
        void OnWindowShow();
    }
}

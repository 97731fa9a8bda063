/*
 * Contract with a single parameterless OnWindowHide method returning nothing.
 */
namespace Pelsara.Framework.UserInterface
{
    public interface IOnWindowHide
    {
        void OnWindowHide();
    }
}

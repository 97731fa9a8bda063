/*
 * Contract with a single parameterless OnWindowHidden method returning nothing.
 */
namespace Pelsara.Framework.UserInterface
{
    public interface IOnWindowHidden
    {
        void OnWindowHidden();
    }
}

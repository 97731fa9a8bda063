/*
 * Callback for objects that handle the back button being pressed.
 */
namespace Pelsara.Mirage.UI
{
	public interface IOnBackButtonPressed
	{
		void OnBackButtonPressed();
	}
}

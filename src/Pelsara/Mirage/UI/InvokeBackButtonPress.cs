/*
 * Treats a back press as a click on the attached Button, running its onClick listeners. The Button
 * is looked up once and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI
{
	[RequireComponent(typeof(Button))]
	public class InvokeBackButtonPress : MonoBehaviour, IOnBackButtonPressed
	{
		Button button;

		Button GetButton()
		{
			if(button == null)
			{
				button = GetComponent<Button>();
			}
			return button;
		}

		#region IOnBackButtonPressed implementation
		public void OnBackButtonPressed ()
		{
			GetButton().onClick.Invoke();
		}
		#endregion
	}
}

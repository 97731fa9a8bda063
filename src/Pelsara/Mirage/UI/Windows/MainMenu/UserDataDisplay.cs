/*
 * Shows the player's display name and level, refreshing on name, level or language changes while
 * the window is shown. Showing subscribes all three events and renders at once, and hiding removes
 * the same three handlers. Each handler ignores its argument and re-reads everything from the user
 * data service.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Multiplayer;

namespace Pelsara.Mirage.UI.Windows.MainMenu
{
    public class UserDataDisplay : MonoBehaviour, IOnWindowHide, IOnWindowShow
    {
        #region Variables

        [SerializeField]
		private TextMeshProUGUI userName = null;

		[SerializeField]
		private TextMeshProUGUI levelLabel = null;

		[SerializeField]
		private string levelKey = null;


		private ServiceReference<MultiplayerService> multiplayerService = new ServiceReference<MultiplayerService>();
		private ServiceReference<UserDataService> userDataService = new ServiceReference<UserDataService>();
		private ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();

        #endregion


        #region Public Methods
        public void OnWindowHide()
		{
			userDataService.Reference.UserData.OnDisplayNameChanged -= OnDisplayNameChanged;
			userDataService.Reference.UserData.OnLevelChanged -= OnLevelChanged;
			localizationService.Reference.OnLanguageChangeEvent -= OnLanguageChanged;
		}

		private void OnLevelChanged(int level)
		{
			Display();
		}

		public void OnWindowShow()
		{
			userDataService.Reference.UserData.OnDisplayNameChanged += OnDisplayNameChanged;
			userDataService.Reference.UserData.OnLevelChanged += OnLevelChanged;
			localizationService.Reference.OnLanguageChangeEvent += OnLanguageChanged;
			Display();
		}

		private void OnLanguageChanged(ILocalizationService obj)
		{
			Display();
		}

		private void OnDisplayNameChanged(string newUserName)
		{
			Display();
		}
        #endregion

        #region Private Methods

        private void Display()
		{
			// When disconnected, only the name is replaced; the level label keeps whatever text it
			// had.
			if (multiplayerService.Reference.IsConnected)
			{
				userName.text = userDataService.Reference.UserData.DisplayName;
				// The localized template under levelKey gets the level as argument {0}. A template
				// such as "Level {0}" with level 7 gives "Level 7".
				levelLabel.text = string.Format(localizationService.Reference.GetString(levelKey), userDataService.Reference.UserData.Level);
			}
			else
			{
				userName.text = "Not logged in";
			}
		}
        #endregion
    }
}

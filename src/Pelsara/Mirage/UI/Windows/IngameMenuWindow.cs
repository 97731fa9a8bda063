/*
 * In-game menu window with a cancel button that closes it and a concede button that forfeits the
 * game. Concede shows "Conceding..." and disables itself, and each new game's initialization
 * restores its text and re-enables it.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.SubPrefab;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.UI.Widgets.Buttons;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows
{
	public class IngameMenuWindow : Window, IOnWindowInitialized
	{
		#region Variables

		[SerializeField]
		private TextButtonSubPrefab cancelButton = null;

        [SerializeField]
        private TextButtonSubPrefab concedeButton = null;

        private ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();

		#endregion

		#region Public Methods
		public void OnWindowInitialized(Window window)
		{
			// Hooked once at window initialization, so the reset runs for every game initialized
			// afterwards.
			gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
			cancelButton.Instance.Button.onClick.AddListener(OnCancelButtonClicked);
            concedeButton.Instance.Button.onClick.AddListener(OnConcedeButtonClicked);
        }
		#endregion

		#region Private Methods

		private void OnGameInitialized()
		{
            concedeButton.Instance.SetText("Concede");
            concedeButton.Instance.Button.interactable = true;
        }

		private void OnCancelButtonClicked()
		{
			windowService.Reference.Close(ID);
		}

        private void OnConcedeButtonClicked()
        {
            gameService.Reference.ForfeitGame();
            concedeButton.Instance.SetText("Conceding...");
            // Disabled so a second click cannot forfeit again.
            concedeButton.Instance.Button.interactable = false;
            windowService.Reference.Close(ID);
        }

		#endregion

	}
}

/*
 * Deck list button that reveals rename and remove options on click and hides them again on the
 * next left mouse release. Initialize must run before use: it binds the deck and wires the option
 * buttons, and calling it again adds the listeners again. Remove asks for confirmation and then
 * removes the deck through the deck manager; rename only shows a placeholder confirmation.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.Windows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Buttons
{
    public class DeckEditButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        RectTransform editOptions;
        [SerializeField]
        TextButton renameButton;
        [SerializeField]
        TextButton removeButton;

        ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService>();
        ServiceReference<IDeckManager> deckManager = new ServiceReference<IDeckManager>();

        bool active;

        Routine updateRoutine;
        DeckTemplate deckTemplate;

        public void Initialize(DeckTemplate deckTemplate)
        {
            this.deckTemplate = deckTemplate;

            renameButton.Button.onClick.AddListener(OnRenameClick);
            removeButton.Button.onClick.AddListener(OnRemoveClick);
        }

        public virtual void OnPointerClick (PointerEventData eventData)
        {
            // The active flag stops repeat clicks from starting a second polling routine while the
            // options are open.
            if (!active)
                updateRoutine = Routine.Update(this, UpdateTillOnClickEvent);

            active = true;
            editOptions.gameObject.SetActive(active);
        }

        public void OnReset()
        {
            active = false;
            editOptions.gameObject.SetActive(active);
        }

        void OnRenameClick ()
        {
            InfoPopupWindow.ShowConfirmOrCancel("Are you sure?", "This does nothing yet...", () => { }, () => { });
        }

        void OnRemoveClick ()
        {
            InfoPopupWindow.ShowConfirmOrCancel("Are you sure?", "This cannot be undone!", () => { RemoveDeck(); }, () => { });
        }

        void RemoveDeck ()
        {
            deckManager.Reference.RemoveDeck(deckTemplate);
        }

        /// <summary>
        /// Runs every frame while the options are open; any left-button release, wherever it lands,
        /// closes them and stops this routine.
        /// </summary>
        void UpdateTillOnClickEvent()
        {
            if (!active)
                return;

            if (Input.GetMouseButtonUp(0))
            {
                OnReset();
                updateRoutine.Stop();
            }
        }
    }
}

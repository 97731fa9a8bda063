/*
 * A panel that lists the client's configured environments in a dropdown. The select button
 * switches the client to the chosen environment and runs the callback passed to Initialize. The
 * reset button switches environment too, then deletes the stored login credentials for it.
 * Initialize must run before the select button is used, since it sets the callback and the
 * options.
 */
using System;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.TweakPanel;
using Pelsara.Pangaea.Client;
using Pelsara.Pangaea.Client.Authentication;
using Pelsara.Mirage.Multiplayer.Socket;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Framework.Core;
using Promises;

namespace Pelsara.Mirage.Multiplayer
{
    public class EnvironmentSelect : MonoBehaviour
    {
        protected ServiceReference<IPangaeaClient> pangaeaService;

        [SerializeField]
        private Dropdown environmentSelect;
        [SerializeField]
        private Button environmentSelectButton;
        [SerializeField]
        private Button resetUserButton;

        private Action callback;

        void Awake()
        {
            environmentSelectButton.onClick.AddListener(OnSelectEnvironment);
            resetUserButton.onClick.AddListener(OnResetUser);
        }

        public void Initialize(Action callback)
        {
            this.callback = callback;

            this.environmentSelect.options.Clear();
            // Options keep the order of Settings.Environments, so the dropdown value can index
            // that list directly.
            this.environmentSelect.AddOptions(pangaeaService.Reference.Settings.Environments.Select(o => string.Format("{0}: {1}", o.Key, o.Description)).ToList());
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        void OnSelectEnvironment()
        {
            pangaeaService.Reference.UpdateEnvironment(pangaeaService.Reference.Settings.Environments[environmentSelect.value].Key);
            this.callback();
        }

        void OnResetUser()
        {
            // The environment is switched first, so the credential calls below act on the chosen
            // environment.
            pangaeaService.Reference.UpdateEnvironment(pangaeaService.Reference.Settings.Environments[environmentSelect.value].Key);

            ICredentialsStore store = CredentialStoreFactory.GetStore();
            // Credentials for the current settings are fetched before the stored ones are removed.
            store.GetLoginCredentialsForGame(pangaeaService.Reference.Settings);
            store.RemoveStoredCredentials();
            Debug.LogFormat("<color=#b000ff>{0} {1}</color>", "REMOVED USER CREDENTIALS FOR ENVIRONMENT", pangaeaService.Reference.Settings.GetCurrentEnvironment().CredentialsStorageKey);
        }
    }
}

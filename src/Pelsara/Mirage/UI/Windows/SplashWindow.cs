/*
 * Drives the startup sequence on the splash screen. A routine waits for the analytics and external
 * API to become ready, opens the multiplayer socket and requests the server's startup data. It
 * then hands that data to the game services, shows any upcoming maintenance notice, and finally
 * loads or merges the game scene. Each waiting step polls a local flag once per frame, and a
 * callback sets that flag. Connection and startup-data failures stop the running login routine and
 * show an info popup. Where that popup has a reconnect button, it starts a fresh routine from the
 * first step.
 */
namespace Pelsara.Mirage.UI.Windows
{
	using System;
	using Framework.Core.ServiceLocator;
	using Framework.UserInterface;
	using Mirage;
	using Mirage.Analytics;
	using Mirage.Audio;
	using Mirage.Campaign;
	using Mirage.Configs.General;
	using Mirage.Data;
	using Mirage.Client;
	using Mirage.GameFlow;
	using Mirage.Multiplayer;
	using Mirage.Multiplayer.Ranking;
	using Mirage.Multiplayer.Trials;
	using Mirage.Native.CrossPlatform;
	using Mirage.Network;
	using Mirage.Quest;
	using Mirage.Resources;
	using Mirage.Shop;
	using Mirage.StateMachine;
	using Mirage.StateMachine.Game;
	using Mirage.Timers;
	using Mirage.IAP;
	using Primus;
	using Framework.Routines;
	using UI.Widgets.Popups;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using Pelsara.Pangaea.Client.Requests;
	using Framework.Localization;

	public class SplashWindow : MonoBehaviour
	{
		/// <summary>
		/// Attribute that holds one serialized type string, given in the constructor and exposed
		/// read-only through SerializedType.
		/// </summary>
		public class GameResultForSerializedType : Attribute
		{
			private string serializedType;

			public GameResultForSerializedType(string serializedType)
			{
				this.serializedType = serializedType;
			}

			public string SerializedType { get { return serializedType; } }
		}

		/// <summary>
		/// Assigned in Awake so other code can reach the splash window statically; a later
		/// instance's Awake would overwrite it.
		/// </summary>
		public static SplashWindow Instance;

		private event Action onLoginFinishedEvent;
		/// <summary>
		/// Once loginSequenceCompleted is true, an added handler is called at once instead of being
		/// stored. This way it still runs if the finished event was dispatched before it
		/// subscribed. Because the flag is raised before the maintenance notice and scene merge, a
		/// handler added during that notice runs immediately, before the merge.
		/// </summary>
		public event Action OnLoginFinishedEvent
		{
			add
			{
				if (loginSequenceCompleted)
				{
					value();
				}
				else
				{
					onLoginFinishedEvent += value;
				}
			}

			remove
			{
				onLoginFinishedEvent -= value;
			}
		}

		private ServiceReference<MultiplayerService> multiplayerServiceReference = new ServiceReference<MultiplayerService>();
		private ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();
		/// <summary>
		/// Reads through the service reference on each access instead of caching the service in a
		/// field.
		/// </summary>
		private MultiplayerService multiplayerService { get { return multiplayerServiceReference.Reference; } }

#pragma warning disable 649
		[SerializeField]
		private GameObject visuals;

		[SerializeField]
		private bool enableEnvironmentSelect;

		[SerializeField]
		private bool autoStartCampaign;

		[SerializeField]
		private string stageToStart;

		[SerializeField]
		private InfoPopupSubprefab infoPopup;

		[SerializeField]
		private EnvironmentSelect environmentSelect;

		[SerializeField]
		private StoreConfiguration storeConfiguration;
#pragma warning restore 649

		/// <summary>
		/// Filled by the GetServerSetup callback and consumed by InitializeServices and
		/// ShowStartupMessages; it stays null until the server answers.
		/// </summary>
		private ServerStartupData serverStartupData;
		/// <summary>
		/// Handle to the running LoginSequence so the failure handlers can stop it; each
		/// StartLoginSequence call replaces it.
		/// </summary>
		private Routine loginRoutine;
		/// <summary>
		/// Gates StartGame and switches the OnLoginFinishedEvent add accessor from queuing handlers
		/// to calling them immediately.
		/// </summary>
		private bool loginSequenceCompleted;
		/// <summary>
		/// Set by both failure paths just before they stop the login routine.
		/// </summary>
		private bool loginSequenceFailed;

		/// <summary>
		/// Hides the environment selector and the info popup up front, so only the failure paths
		/// and the maintenance notice reveal the popup.
		/// </summary>
		private void Awake()
		{
			Instance = this;
			visuals.SetActive(true);
			environmentSelect.gameObject.SetActive(false);
			infoPopup.Instance.gameObject.SetActive(false);
		}

		private void Start()
		{
			// Unity's target frame rate is an application-wide setting, so this 30 stays in effect
			// after the splash is gone.
			Application.targetFrameRate = 30;

			Input.gyro.enabled = false;

			InitializeEnvironment();

			StartLoginSequence();
		}

		private void InitializeEnvironment()
		{
			// The environment selector is handed StartLoginSequence as a callback, which starts a
			// new login routine and replaces the stored handle.
			environmentSelect.Initialize(StartLoginSequence);
		}

		private void StartLoginSequence()
		{
			loginRoutine = Routine.Start(LoginSequence());
		}

		/// <summary>
		/// Runs the startup steps strictly in order, and each yield resumes only once that step's
		/// condition is met. So InitializeServices never runs before serverStartupData has been
		/// set.
		/// </summary>
		private System.Collections.IEnumerator LoginSequence()
		{
			//START ANALYTIC
			DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.TimeLoadingStarted, DateTime.Now);

			ServiceLocator serviceLocator = ServiceLocator.Instance;
			KongAnalyticsService analyticsService = serviceLocator.GetService<KongAnalyticsService>(true);
			analyticsService.Initialize();
			// Nothing calls into the external API before this wait finishes.
			yield return StartCoroutine(KongregateReady());

			KongregateAPI.GetAPI().Mobile.ButtonSetNativeRendering(false);

			// The socket must be open before GetServerSetup sends its startup-data request through
			// the same multiplayer service.
			yield return StartCoroutine(CreateSocketConnection());
			yield return StartCoroutine(GetServerSetup());

			InitializeServices();

			// Must be set before StartGame, which returns without doing anything while this flag
			// is false.
			loginSequenceCompleted = true;

			// Blocks only when an upcoming maintenance window is announced, and resumes once the
			// user taps continue.
			yield return ShowStartupMessages();

			GameStateMachine gameStateMachine = serviceLocator.GetService<GameStateMachine>(true);
			// Enters the startup state before StartGame loads or merges the game scene.
			gameStateMachine.DoTransition<StartUpTransition>();

			StartGame();
		}

		private System.Collections.IEnumerator KongregateReady()
		{
			while (KongregateAPI.GetAPI().IsReady() == false)
			{
				yield return null;
			}
		}		

		/// <summary>
		/// Subscribes a handler to the connected event, asks the multiplayer service to connect,
		/// and polls each frame until the handler reports success. A rejected connect goes to
		/// OnSocketConnectionRefused instead, which stops the whole login routine, so this loop is
		/// abandoned there.
		/// </summary>
		private System.Collections.IEnumerator CreateSocketConnection()
		{
			bool socketConnectionReady = false;

			// Declared as null first so the lambda can refer to itself and unsubscribe on its
			// first call.
			Action<bool, string> socketConnectionEstablished = null;
			socketConnectionEstablished = delegate(bool successfull, string message)
			{
				PrimusClientEventManager.ConnectedEvent -= socketConnectionEstablished;

				socketConnectionReady = successfull;
			};
			PrimusClientEventManager.ConnectedEvent += socketConnectionEstablished;

			// The rejection is cast to RequestException so the handler can read its error code and
			// status type.
			multiplayerService.Connect().Catch(exc => OnSocketConnectionRefused((RequestException)exc));

			while (socketConnectionReady == false)
			{
                yield return null;
			}
		}

		/// <summary>
		/// Marks the login as failed, stops the routine, and picks a popup by error code first and
		/// status type second. OBSOLETE_BUILD offers only the store page. AUTH_FAILED and any other
		/// code fall through to the status switch. There, SERVICE_UNAVAILABLE offers only a quit
		/// button, while UNRESOLVED_HOST and every other status offer a reconnect button.
		/// </summary>
		private void OnSocketConnectionRefused(RequestException exception)
		{
			var localizationService = ServiceLocator.Instance.GetService<ILocalizationService>(true);

			loginSequenceFailed = true;

			loginRoutine.Stop();

			// Restarts the whole sequence, including the analytics setup and the API wait, and not
			// just the socket connection.
			Action retryConnection = delegate
			{
                StartLoginSequence();
                infoPopup.Instance.gameObject.SetActive(false);
			};

			switch(exception.ErrorCode)
			{
				case ErrorCode.OBSOLETE_BUILD:
					infoPopup.Instance.Display(new Widgets.Popups.InfoPopup.Data(
						"OBSOLETE VERSION",
                        localizationService.GetString("obsolete-client-version-message"),
						new Widgets.Buttons.ButtonData("generic_accept", delegate { StorePage.OpenGamePage(); })
					));

					infoPopup.Instance.gameObject.SetActive(true);

					break;
				case ErrorCode.AUTH_FAILED:
				default:
					switch (exception.Type)
					{
						case StatusCode.UNRESOLVED_HOST:
							infoPopup.Instance.Display(new Widgets.Popups.InfoPopup.Data(
								"NO CONNECTION",
								 localizationService.GetString("no-internet-connection-message"),
								new Widgets.Buttons.ButtonData("reconnect-button", retryConnection)
							));
							infoPopup.Instance.gameObject.SetActive(true);
							break;

						case StatusCode.SERVICE_UNAVAILABLE:
							infoPopup.Instance.Display(new Widgets.Popups.InfoPopup.Data(
								"MAINTENENCE MODE",
                                localizationService.GetString("maintenance-mode-message"),
                                new Widgets.Buttons.ButtonData("generic_confirm", delegate { Application.Quit(); }
							)));
							infoPopup.Instance.gameObject.SetActive(true);

							break;

						case StatusCode.REFUSED_CONNECTION:
						default:
							infoPopup.Instance.Display(new Widgets.Popups.InfoPopup.Data(
								"UNKNOWN ERROR",
                                localizationService.GetString("unknown-connection-error-message"),
								new Widgets.Buttons.ButtonData("reconnect-button", retryConnection)
							));
							infoPopup.Instance.gameObject.SetActive(true);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Registers a one-shot listener before sending the request, so the listener is in place
		/// when the response comes, then polls each frame until the data is stored. On error the
		/// listener stops the login routine and shows the maintenance popup with only a quit
		/// button, whatever the error code.
		/// </summary>
		private System.Collections.IEnumerator GetServerSetup()
		{
			bool serverStartupDataReceived = false;

			multiplayerService.ListenOnce<StartupDataListener, ServerStartupData>(
                serverStartupData =>
				{
					serverStartupDataReceived = true;
					// The lambda parameter shadows the field, hence the explicit this.
					this.serverStartupData = serverStartupData;
				},
				(errorCode, errorMessage) =>
				{
					loginSequenceFailed = true;

					loginRoutine.Stop();

					var localizationService = ServiceLocator.Instance.GetService<ILocalizationService>(true);

					infoPopup.Instance.Display(
						new Widgets.Popups.InfoPopup.Data(
							"MAINTENENCE MODE",
                            localizationService.GetString("maintenance-mode-message"),
                            new Widgets.Buttons.ButtonData("generic_confirm", delegate { Application.Quit(); })
						)
					);
					infoPopup.Instance.gameObject.SetActive(true);
				}
			);
			multiplayerService.RequestStartupData();

			while (serverStartupDataReceived == false)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Hands the same startup data to each listed service in turn, plus the static
		/// GeneralConfig. The music service is the only call here made without it. This relies on
		/// GetServerSetup having finished, since serverStartupData is otherwise null.
		/// </summary>
		private void InitializeServices()
		{
			ServiceLocator serviceLocator = ServiceLocator.Instance;
            serviceLocator.GetService<MultiplayerService>(true).Initialize(serverStartupData);
            serviceLocator.GetService<UserDataService>(true).Initialize(serverStartupData);
            serviceLocator.GetService<ICardConfigManager>(true).Initialize(serverStartupData);
            serviceLocator.GetService<ICardCollectionManager>(true).Initialize(serverStartupData);
            serviceLocator.GetService<IDeckManager>(true).Initialize(serverStartupData);
			serviceLocator.GetService<IRankingService>(true).Initialize(serverStartupData);
            serviceLocator.GetService<IResourceService>(true).Initialize(serverStartupData);
			serviceLocator.GetService<ITrialsService>(true).Initialize(serverStartupData);
            serviceLocator.GetService<IMusicService>(true).Initialize();
            serviceLocator.GetService<CampaignService>(true).Initialize(serverStartupData);
            serviceLocator.GetService<QuestService>(true).Initialize(serverStartupData);
			serviceLocator.GetService<TimerService>(true).Initialize(serverStartupData);
            serviceLocator.GetService<IShopService>(true).Initialize(serverStartupData);
            serviceLocator.GetService<IAP.StoreService>(true).Initialize(serverStartupData);
			serviceLocator.GetService<StormboundLocalizationService>(true).Initialize(serverStartupData);
            serviceLocator.GetService<GameFlowManager>(true).Initialize(serverStartupData);
            GeneralConfig.Initialize(serverStartupData);
		}

		/// <summary>
		/// Shows a notice only when the server reported a maintenance window that starts at or
		/// after the current local time. It then polls each frame until the continue button sets
		/// userActed. With no window, or one already begun, the enumerator ends at once without
		/// showing anything.
		/// </summary>
		private System.Collections.IEnumerator ShowStartupMessages()
		{
			if (serverStartupData.MaintenanceWindow != null && serverStartupData.MaintenanceWindow.StartTime >= DateTime.Now)
			{
				bool userActed = false;

                var localizationService = ServiceLocator.Instance.GetService<ILocalizationService>(true);

                // The format string gets the start time twice, then start plus (end minus start).
                // For a window from 10:00 to 12:00 that third value is 10:00 plus two hours, i.e.
                // 12:00.
                string message = string.Format(localizationService.GetString("maintenance-window-information"),
				                               serverStartupData.MaintenanceWindow.StartTime,
				                               serverStartupData.MaintenanceWindow.StartTime,
				                               serverStartupData.MaintenanceWindow.StartTime + (serverStartupData.MaintenanceWindow.EndTime - serverStartupData.MaintenanceWindow.StartTime));

				infoPopup.Instance.Display(
					new Widgets.Popups.InfoPopup.Data
					(
						"MAINTENENCE WINDOW",
						message,
						new Widgets.Buttons.ButtonData("generic_continue", delegate 
						{ 
							infoPopup.Instance.gameObject.SetActive(false);
							userActed = true;
						})
					)
				);
				infoPopup.Instance.gameObject.SetActive(true);

				while (userActed == false)
				{
					yield return null;
				}
			}
		}

        /// <summary>
        /// Returns without doing anything until login has completed. If the scene with build index
        /// 1 is already loaded, the splash object is destroyed, scene 0's objects are merged into
        /// scene 1, and queued subscribers are notified. Otherwise that scene is loaded in single
        /// mode, replacing the loaded scenes. Unity defers Destroy to the end of the frame, so the
        /// merge and dispatch after it still run.
        /// </summary>
        public void StartGame()
        {
	        if (!loginSequenceCompleted)
		        return;
		        

	        if (IsGameSceneLoaded())
	        {
		        Destroy(gameObject);
		        SceneManager.MergeScenes(SceneManager.GetSceneAt(0), SceneManager.GetSceneAt(1));
		        DispatchLoginFinishedEvent();
	        }
	        else
	        {
		        SceneManager.LoadScene(1);
	        }

        }

	    /// <summary>
	    /// Scans every loaded scene and returns true as soon as one has build index 1.
	    /// </summary>
	    private static bool IsGameSceneLoaded()
	    {
		    for (int i = 0; i < SceneManager.sceneCount; i++)
		    {
			    if (SceneManager.GetSceneAt(i).buildIndex == 1)
				    return true;
		    }

		    return false;
	    }

        /// <summary>
        /// Invokes only the queued handlers, since handlers added after loginSequenceCompleted was
        /// set were already called by the add accessor.
        /// </summary>
        private void DispatchLoginFinishedEvent()
        {
            if (onLoginFinishedEvent != null)
            {
                onLoginFinishedEvent();
            }
        }
	}
}

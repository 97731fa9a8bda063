/*
 * Scene component that fills the service locator with the game's client services and stays alive
 * across scene loads. `RegisterServices` combines components assigned in the inspector (grid,
 * socket client, localization, campaign, audio, music, camera, background, activities, timer) with
 * service objects built on the spot. Each service is keyed by an interface or a concrete type.
 * `RemoveServices` takes keys back out of the locator. Both are overrides of `BaseServiceReporter`
 * hooks.
 */
using System.Collections.Generic;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Audio;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.EditorTools;
using Pelsara.Mirage.GameActivities;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Ranking;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Mirage.Multiplayer.Trials;
using Pelsara.Mirage.Quest;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.Shop;
using Pelsara.Mirage.StateMachine.Game;
using Pelsara.Mirage.Timers;
using UnityEngine;

namespace Pelsara.Mirage.ServiceReporters
{
	public class ServiceReporter : BaseServiceReporter
	{
		#region Variables + Editor (private)

		[SerializeField]
		[Header("Coordinate to postion converter")]
		SquareGrid grid = null;

		[Header("Networking")]
		[SerializeField]
		GamePrimusClient socketClient = null;

		[SerializeField]
		LocalizationService localizationService = null;

		[SerializeField]
		CampaignService campaignService = null;

		[SerializeField]
		AudioManager audioManager = null;

		[SerializeField]
		MusicManager musicManager = null;

		[SerializeField]
		CameraController cameraController = null;

		[SerializeField]
		BackgroundController backgroundController = null;

		[SerializeField]
		MirageGameActivitiesService gameActivitiesService;

		[SerializeField]
		TimerService timerService;

		#endregion Variables + Editor (private)

		protected override void Awake()
		{
			base.Awake();
			// `DontDestroyOnLoad` keeps this GameObject, and any children, alive when a new scene
			// loads.
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Locate and register all the services within this scene.
		/// </summary>
		protected override void RegisterServices(ServiceLocator locator)
		{
			locator.RegisterInstance<IGrid>(grid);
			locator.RegisterInstance<GamePrimusClient>(socketClient);
			// Services created with `new` are fresh objects on every `RegisterServices` call, so
			// no state carries over from an earlier registration.
			locator.RegisterInstance<MultiplayerService>(new MultiplayerService());
			locator.RegisterInstance<UserDataService>(new UserDataService());

			// These services are keyed by interface, so callers look them up by interface type.
			// The concrete remote or local class can then be swapped here alone.
			locator.RegisterInstance<ICardConfigManager>(new RemoteCardConfigManager());
			locator.RegisterInstance<ICardCollectionManager>(new RemoteCardCollectionManager());
			locator.RegisterInstance<IDeckManager>(new RemoteDeckManager());
			locator.RegisterInstance<IGameService>(new RemoteGameService());
			locator.RegisterInstance<IResourceService>(new RemoteResourceService());
			locator.RegisterInstance<IShopService>(new RemoteShopService());
			locator.RegisterInstance<IRankingService>(new RankingService());
			locator.RegisterInstance<ITrialsService>(new TrialsService());

			locator.RegisterInstance<RandomNumberService>(new RandomNumberService());
			locator.RegisterInstance<GameDataService>(new GameDataService());
			locator.RegisterInstance<GameStateMachine>(new GameStateMachine());
			locator.RegisterInstance<QuestService>(new QuestService());

			// The timer and campaign services are the inspector-assigned components themselves,
			// not new objects.
			locator.RegisterInstance<TimerService>(timerService);
			locator.RegisterInstance<CampaignService>(campaignService);

			// The same localization component is registered under two keys. If the assigned
			// component is not a `StormboundLocalizationService`, the `as` cast yields null and
			// the concrete key is registered with null.
			locator.RegisterInstance<ILocalizationService>(localizationService);
			locator.RegisterInstance<StormboundLocalizationService>(localizationService as StormboundLocalizationService);

			locator.RegisterInstance<IAudioService>(audioManager);
			locator.RegisterInstance<IMusicService>(musicManager);

			locator.RegisterInstance<StoreService>(new StoreService());
			locator.RegisterInstance<CameraController>(cameraController);
			locator.RegisterInstance<BackgroundController>(backgroundController);

			locator.RegisterInstance<KongAnalyticsService>(new KongAnalyticsService());
			locator.RegisterInstance<MirageGameActivitiesService>(gameActivitiesService);
		}

		/// <summary>
		/// Remove services that this reporter controls.
		/// </summary>
		protected override void RemoveServices(ServiceLocator locator)
		{
			// Each `Remove` drops the locator's entry for one key; inspector-assigned components
			// stay on their GameObjects.
			locator.Remove<IGrid>();

			locator.Remove<ICardConfigManager>();
			locator.Remove<ICardCollectionManager>();
			locator.Remove<IDeckManager>();
			locator.Remove<IGameService>();
			locator.Remove<IResourceService>();
			locator.Remove<IShopService>();
			locator.Remove<IRankingService>();
			locator.Remove<ITrialsService>();

			locator.Remove<GamePrimusClient>();

			locator.Remove<MultiplayerService>();
			locator.Remove<RandomNumberService>();
			locator.Remove<GameStateMachine>();
			locator.Remove<GameDataService>();

			locator.Remove<CampaignService>();

			locator.Remove<IAudioService>();
			locator.Remove<IMusicService>();

			locator.Remove<StoreService>();
			locator.Remove<CameraController>();
			locator.Remove<BackgroundController>();

			locator.Remove<KongAnalyticsService>();

			locator.Remove<MirageGameActivitiesService>();
		}
	}
}

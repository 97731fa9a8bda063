using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Pooling;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.Graphics
{
	public class BuildingVisuals : DataVisualizer<Building>, IPointerDownHandler
	{
		/// <summary>
		///	Time it takes to play a burning effect, moving the building away and releasing it
		/// </summary>
		[SerializeField] private float deathToFinishTime = 0.5f;



		protected ServiceReference<IGameService> gameService;
		private ServiceReference<ICardCollectionManager> cardCollectionManager;
		private ServiceReference<VisualsManager> visualsManager;

		/// <summary>
		/// Game logic object
		/// </summary>
		private Building building;

		/// <summary>
		/// Visuals object instance
		/// </summary>
		private BuildingVisualsInstance buildingObject;

		/// <summary>
		///	Strength indicator sub prefab
		/// </summary>
		[SerializeField] private StrengthIndicatorSubPrefab strengthIndicator;

		/// <summary>
		/// Player type
		/// </summary>
		private PlayerType playerType;

		/// <summary>
		///	Spawn Audio
		/// </summary>
		private AudioGroup spawnAudio;

		/// <summary>
		/// Visuals object
		/// </summary>
		public BuildingVisualsInstance BuildingObject { get { return buildingObject; } }

		protected override void OnCreate()
		{
			// Initialize strength indicator
			this.strengthIndicator.Instance.SetMinStrengthValue(1);
		}

		protected override void OnInitialize(Building target)
		{
			this.building = target;
			// playerType must be set before InstanatiateBuildingVisuals, which reads it for the
			// owner color.
			playerType = Item.Controller.GetPlayerType();
			InstanatiateBuildingVisuals();

			GameResultQueue queue = this.gameService.Reference.GameResultQueue;
			// IsResultForMe limits both handlers to results whose Building is this visual's Item.
			queue.AddResultListener<TileObjectStrengthChanged>(OnStrengthChanged, IsResultForMe);
			queue.AddResultListener<TileObjectDestroyed>(OnBuildingDestroyed, IsResultForMe);

			// Update strength indicator
			this.strengthIndicator.Instance.SetPlayerSide(playerType);
		}

		protected override void OnReset()
		{
			GameResultQueue queue = this.gameService.Reference.GameResultQueue;
			// Removal must pass the same handler and filter used in OnInitialize.
			queue.RemoveResultListener<TileObjectStrengthChanged>(OnStrengthChanged, IsResultForMe);
			queue.RemoveResultListener<TileObjectDestroyed>(OnBuildingDestroyed, IsResultForMe);

			// ReleaseBuildingVisuals dereferences buildingObject, so a reset expects an earlier
			// OnInitialize.
			ReleaseBuildingVisuals();
		}

		private void OnStrengthChanged(TileObjectStrengthChanged gameResult)
		{
			this.strengthIndicator.Instance.SetStrengthValue(gameResult.Strength);
		}

		#region VISUALS CONTROL
		/// <summary>
		///	On spawned event
		/// </summary>
		public void OnSpawn(Vector3 position, Quaternion rotation, System.Action onFinished)
		{
			transform.position = position;
			transform.rotation = rotation;


			// Update strength indicator
			this.strengthIndicator.Instance.SetStrengthValue(this.building.Strength);

			// Play spawn effect
			Routine routine = this.buildingObject.Spawn();
			// onFinished is null when spawned on game load.
			routine.OnEndedEvent += onFinished;
		}

		#endregion

		#region CREATURE MANAGEMENT
		/// <summary>
		/// Instantiate building visual prefab
		/// </summary>
		private void InstanatiateBuildingVisuals()
		{
			// Check was building instantiated
			if(this.buildingObject != null)
			{
				// Release previous visual object
				ReleaseBuildingVisuals();
			}

			// Attempt to spawn visuals specific to member
			TileObjectPoolType poolMemberType = this.building.CardTemplate.Visuals.TileObjectPoolType;
			// None means the card template names no pool, so the default building pool is used.
			if(poolMemberType == TileObjectPoolType.None)
			{
				// Use default pool behavior
				poolMemberType = TileObjectPoolType.DefaultBuilding;
			}
			this.buildingObject = SimplePool.SpawnType(poolMemberType).GetComponent<BuildingVisualsInstance>();
			// Parented so the instance follows this transform when OnSpawn moves it.
			this.buildingObject.transform.parent = transform;

			// Set player collor based in the building owner
			PlayerColorVisualizer playerColorVisualizer = this.buildingObject.GetComponent<PlayerColorVisualizer>();
			// Prefabs without a PlayerColorVisualizer keep their own color.
			if(playerColorVisualizer != null)
			{
				playerColorVisualizer.SetPlayerColor(this.playerType);
			}
		}
        
        public void OnBuildingDestroyed(IBuildingResult gameResult, System.Action onFinished)
        {
            // Destroy building
            Routine routine = DestroyBuilding();
            routine.OnEndedEvent += onFinished;
        }
        
        public Routine DestroyBuilding()
        {
            Routine routine = this.buildingObject.Destroy();
            // The visual is released only when the destroy animation ends, which may be before or
            // after the returned wait.
            routine.OnEndedEvent += () => {
                visualsManager.Reference.ReleaseBuildingBisuals(building);
            };
            // The caller gets a fixed wait of deathToFinishTime, not the destroy routine.
            // onFinished therefore fires after that delay, whenever the destroy routine itself
            // ends.
            return Routine.WaitForSeconds(deathToFinishTime);
        }

        /// <summary>
        /// Destroy building visual object
        /// </summary>
        private void ReleaseBuildingVisuals()
		{
			// Despawn old one
			SimplePool.Despawn(this.buildingObject.gameObject);
			// Cleared so the next InstanatiateBuildingVisuals finds nothing to release.
			this.buildingObject = null;
		}

		/// <summary>
		///	Check if result is for this building object
		/// </summary>
		private bool IsResultForMe(IBuildingResult gameResult)
		{
			return gameResult.Building == Item;
		}
		#endregion

		#region POINTER EVENTS
		public void OnPointerDown(PointerEventData eventData)
		{
			CollectionCard card = cardCollectionManager.Reference.GetCard(Item.CardTemplate.Id);

			// Show details of the clicked/tapped card
			DetailedCardPopupWindow.Show(visualsManager.Reference.GetCardVisuals(Item, CardVisuals.Size.Big), card);
		}
		#endregion
	}
}

/*
 * Creates, pools and hands out the visual objects for cards, tiles, units, heroes and buildings,
 * and holds the two base visuals and a single target visual. On game scene start it registers
 * itself with the service locator and builds one pooled collection per visual kind, each prewarmed
 * from a serialized prefab; it removes itself from the locator when destroyed. Callers get either
 * persistent visuals, kept per data item so repeated requests return the same instance, or
 * one-time visuals. Either kind must be handed back through the matching release method so it
 * returns to its pool.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.UI.Visualizers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelsara.Mirage.Graphics
{
    public class VisualsManager : MonoBehaviour, SceneManagement.IOnGameSceneStart
    {
        [SerializeField]
        private CardVisuals cardVisualsPrefab;
        private VisualsCollection<IVisualizableAsCard, CardVisuals> cardVisuals;

        [SerializeField]
        private TileVisuals tileVisualsPrefab;
        private VisualsCollection<Client.Board.Tile, TileVisuals> tileVisuals;

        /// <summary>
        /// Base visuals are not pooled; they stay null until SetBaseVisuals supplies them.
        /// </summary>
        private BaseVisuals localBaseVisuals;
        private BaseVisuals remoteBaseVisuals;

        [SerializeField]
        private UnitVisuals unitVisualsPrefab;
        private VisualsCollection<Client.Board.Unit, UnitVisuals> unitVisuals;

        [SerializeField]
        private HeroVisuals heroVisualsPrefab;
        private VisualsCollection<Client.Board.Hero, HeroVisuals> heroVisuals;

        [SerializeField]
        private BuildingVisuals buildingVisualsPrefab;
        private VisualsCollection<Client.Board.Building, BuildingVisuals> buildingVisuals;
        
        [SerializeField]
        private TargetVisuals targetVisualsPrefab;
        /// <summary>
        /// A single shared instance, created hidden at scene start and returned as is by
        /// GetTargetVisuals.
        /// </summary>
        private TargetVisuals targetVisuals;

        public void OnGameSceneStart()
        {
            // Registering lets other services resolve this manager. Every pool field stays null
            // until this method runs, so the Get and Release methods throw if called before the
            // game scene starts.
            ServiceLocator.Instance.RegisterInstance(this);
            cardVisuals = new VisualsCollection<IVisualizableAsCard, CardVisuals>(transform, cardVisualsPrefab);
            tileVisuals = new VisualsCollection<Client.Board.Tile, TileVisuals>(transform, tileVisualsPrefab);
            unitVisuals = new VisualsCollection<Client.Board.Unit, UnitVisuals>(transform, unitVisualsPrefab);
            heroVisuals = new VisualsCollection<Client.Board.Hero, HeroVisuals>(transform, heroVisualsPrefab);
            buildingVisuals = new VisualsCollection<Client.Board.Building, BuildingVisuals>(transform, buildingVisualsPrefab);
            // Instantiated without a parent, unlike the pooled visuals, whose pool roots sit under
            // this object.
            targetVisuals = Instantiate(targetVisualsPrefab);
            targetVisuals.Hide();
        }

        private void OnDestroy()
        {
            ServiceLocator.Instance.Remove<VisualsManager>();
        }

        public CardVisuals GetPersistentCardVisuals(IVisualizableAsCard data)
        {
            CardVisuals visuals = cardVisuals.GetPersistentVisuals(data);
            return visuals;
        }

        public CardVisuals GetPersistentCardVisuals(IVisualizableAsCard data, CardVisuals.Size size)
        {
            // The size is applied on every call, so an existing persistent card is resized too.
            CardVisuals visuals = GetPersistentCardVisuals(data);
            visuals.SetGraphicsSize(size);
            return visuals;
        }

        public CardVisuals GetCardVisuals(IVisualizableAsCard data, CardVisuals.Size size = CardVisuals.Size.Small)
        {
            // Not keyed by data: each call takes a fresh pooled instance even for the same item.
            // The caller must hand it back with ReleaseCardVisuals.
            CardVisuals visuals = cardVisuals.GetVisuals(data);
            visuals.SetGraphicsSize(size);
            return visuals;
        }

        public void ReleaseCardVisuals(CardVisuals visualizer)
        {
            cardVisuals.ReleaseVisuals(visualizer);
        }

        public void ReleaseAllCardVisuals()
        {
            cardVisuals.ReleaseAllVisuals();
        }

        public UnitVisuals GetUnitVisuals(Client.Board.Unit unit)
        {
            // Units, heroes, buildings and tiles are handed out only as persistent visuals, keyed
            // by their board object.
            return unitVisuals.GetPersistentVisuals(unit);
        }

        public void ReleaseUnitVisuals(Client.Board.Unit unit)
        {
            unitVisuals.ReleasePersistentVisuals(unit);
        }

        public void ReleaseAllUnitVisuals()
        {
            // Returns every handed-out unit visual to the pool, then clears any keys left in the
            // map.
            unitVisuals.ReleaseAllVisuals();
        }
        
        public HeroVisuals GetHeroVisuals(Client.Board.Hero hero)
        {
            return heroVisuals.GetPersistentVisuals(hero);
        }

        public void ReleaseHeroVisual(Client.Board.Hero hero)
        {
            heroVisuals.ReleasePersistentVisuals(hero);
        }

        public void ReleaseAllHeroVisuals()
        {
            heroVisuals.ReleaseAllVisuals();
        }

        public BuildingVisuals GetBuildingVisuals(Client.Board.Building building)
        {
            return buildingVisuals.GetPersistentVisuals(building);
        }

        public void ReleaseBuildingBisuals(Client.Board.Building building)
        {
            buildingVisuals.ReleasePersistentVisuals(building);
        }

        public void ReleaseAllBuildingVisuals()
        {
            buildingVisuals.ReleaseAllVisuals();
        }

        public BaseVisuals GetBaseVisuals(Client.Board.Base baseObject)
        {
            // Picks the local or remote base by the player type of the base's controller.
            return GetBaseVisuals(baseObject.Controller.GetPlayerType());
        }

        public BaseVisuals GetBaseVisuals(PlayerType playerType)
        {
            switch (playerType)
            {
                case PlayerType.LocalPlayer:    return localBaseVisuals;
                case PlayerType.RemotePlayer:   return remoteBaseVisuals;
                // Any other player type has no base visual.
                default:                        return null;
            }
        }

        public void SetBaseVisuals(BaseVisuals baseVisual, PlayerType playerType)
        {
            switch (playerType)
            {
                case PlayerType.LocalPlayer:    localBaseVisuals    = baseVisual;   break;
                // Any other player type is ignored and nothing is stored.
                case PlayerType.RemotePlayer:   remoteBaseVisuals   = baseVisual;   break;
            }
        }

        public TileVisuals GetTileVisuals(Client.Board.Tile tile)
        {
            return tileVisuals.GetPersistentVisuals(tile);
        }

        public void ReleaseTileVisuals(Client.Board.Tile tile)
        {
            tileVisuals.ReleasePersistentVisuals(tile);
        }

        /// <summary>
        /// Releases by instance rather than by data key, so the tile object need not be known.
        /// </summary>
        public void ReleaseTileVisuals(TileVisuals visualizer)
        {
            tileVisuals.ReleaseVisuals(visualizer);
        }

        public void ReleaseAllTileVisuals()
        {
            tileVisuals.ReleaseAllVisuals();
        }

        public TargetVisuals GetTargetVisuals()
        {
            return targetVisuals;
        }

        /// <summary>
        /// A pool of visualizers made from one prefab. Idle instances wait inactive under a pool
        /// root in a queue. Instances in use are tracked in a list, and persistent ones are also
        /// mapped from their data item so they can be found and released by data.
        /// </summary>
        class VisualsCollection<TData, TVisualizer> 
            where TData : class 
            where TVisualizer : DataVisualizer<TData>
        {
            /// <summary>
            /// The number of instances prewarmed per collection; beyond this the pool grows one
            /// instance at a time.
            /// </summary>
            private const int DefaultPoolSize = 10;

            private TVisualizer visualizerPrefab;
            private Dictionary<TData, TVisualizer> visualsCollection = new Dictionary<TData, TVisualizer>();
            private Queue<TVisualizer> pool = new Queue<TVisualizer>();
            private List<TVisualizer> usedVisualisers = new List<TVisualizer>();
            private GameObject poolRoot;

            public VisualsCollection(Transform root, TVisualizer visualizerPrefab)
            {
                this.visualizerPrefab = visualizerPrefab;
                // The pool root is named after the visualizer type, so a TileVisuals pool root is
                // TileVisuals_pool. It sits at the local origin of the given root.
                poolRoot = new GameObject();
                poolRoot.name = typeof(TVisualizer).Name + "_pool";
                poolRoot.transform.parent = root;
                poolRoot.transform.localPosition = Vector3.zero;
                pool.Clear();
                for (int i = 0; i < DefaultPoolSize; ++i)
                    CreateNewVisualizer();
            }

            /// <summary>
            /// Each new instance goes through Create once and is then pushed straight into the pool
            /// through ReleaseVisuals without Reset, so it starts inactive under the pool root.
            /// </summary>
            private TVisualizer CreateNewVisualizer()
            {
                TVisualizer visuals = Instantiate(visualizerPrefab);
                visuals.Create();
                ReleaseVisuals(visuals, reset: false);
                return visuals;
            }

            //Persistent Visuals
            public TVisualizer GetPersistentVisuals(TData item)
            {
                TVisualizer visuals;
                // Only the first request for an item takes a pooled instance and initializes it.
                // Later requests return the same instance without initializing it again.
                if (!visualsCollection.TryGetValue(item, out visuals))
                {
                    visuals = CreateVisualsInstance();
                    visualsCollection[item] = visuals;
                    InitializeVisuals(visuals, item);
                }
                return visuals;
            }

            private TVisualizer CreateVisualsInstance()
            {
                // CreateNewVisualizer enqueues its result, so the Dequeue below always has an
                // instance to take.
                if (pool.Count == 0)
                    CreateNewVisualizer();
                TVisualizer newVisuals = pool.Dequeue();
                // Every handed-out instance, persistent or not, is tracked here so that
                // ReleaseAllVisuals can return it.
                usedVisualisers.Add(newVisuals);
                return newVisuals;
            }

            //One Time Use Visuals
            public TVisualizer GetVisuals(TData item)
            {
                TVisualizer visuals = CreateVisualsInstance();
                InitializeVisuals(visuals, item);
                return visuals;
            }

            public void InitializeVisuals(TVisualizer visuals, TData item)
            {
                visuals.Initialize(item);
                // At this point the instance is still under the pool root, so it is placed at that
                // root's origin until it is reparented.
                visuals.transform.localPosition = Vector3.zero;
                visuals.gameObject.SetActive(true);
                visuals.Display();
            }

            public void ReleasePersistentVisuals(TData item)
            {
                TVisualizer visuals;
                // Items with no persistent visual are ignored.
                if (!visualsCollection.TryGetValue(item, out visuals))
                    return;
                ReleaseVisuals(visuals);
            }

            public void ReleaseVisuals(TVisualizer visualizer, bool reset = true)
            {
                // A null visualizer is a no-op.
                if (visualizer == null) return;

                if (usedVisualisers.Contains(visualizer))
                    usedVisualisers.Remove(visualizer);

                // The map entry is removed by the visualizer's Item, so this depends on Item still
                // being the data the entry was stored under. ContainsValue scans every entry.
                if (visualsCollection.ContainsValue(visualizer))
                    visualsCollection.Remove(visualizer.Item);

                // Reset is skipped only for freshly created instances that were never initialized.
                if (reset)
                    visualizer.Reset();

                visualizer.Release();
                // Passing false keeps the local transform values when reparenting; the position is
                // then zeroed.
                visualizer.transform.SetParent(poolRoot.transform, false);
                visualizer.transform.localPosition = Vector3.zero;
                visualizer.gameObject.SetActive(false);

                // Stops the same instance from being queued twice when it is released more than
                // once.
                if (pool.Contains(visualizer)) return;
                pool.Enqueue(visualizer);
            }

            public void ReleaseAllVisuals()
            {
                // The loop walks backwards because each ReleaseVisuals call removes that entry
                // from usedVisualisers.
                for (int i = usedVisualisers.Count - 1; i >= 0; --i)
                    ReleaseVisuals(usedVisualisers[i]);

                // The keys are copied first because releasing removes map entries. Persistent
                // visuals are also in usedVisualisers and are released by the loop above, so this
                // pass handles any keys that remain.
                List<TData> storedKeys = visualsCollection.Keys.ToList();
                for (int i = storedKeys.Count - 1; i >= 0; --i)
                    ReleasePersistentVisuals(storedKeys[i]);
            }

            public void Clear()
            {
                // Destroys only the persistent instances and forgets their keys. Idle pooled
                // instances and one-time visuals are not destroyed.
                foreach (var visauls in visualsCollection.Values)
                {
                    // Unity's overloaded null check is true for objects that are already
                    // destroyed. This branch logs those instead of destroying them again.
                    if (visauls != null)
                        Destroy(visauls.gameObject);
                    else
                        Debug.Log("Trying to destroy a visual that was already destroyed!");
                }

                visualsCollection.Clear();
            }
        }
    }
}

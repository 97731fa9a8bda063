/*
 * Base MonoBehaviour for presentation tasks tied to one board tile object. Create, Initialize and
 * Reset forward to virtual hooks. Subclasses register game-result listeners in OnInitialize and
 * remove them in OnReset. IsResultForMe gives them a filter that matches results by tile object
 * reference.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class TileObjectResultTask : MonoBehaviour
    {
        protected TileObject tileObject { get; private set; }
        private ServiceReference<IGameService> gameService;

        protected virtual void OnCreate()
        {
        }

        public void Create()
        {
            OnCreate();
        }

        protected virtual void OnInitialize()
        {
        }

        public void Initialize(TileObject tileObject)
        {
            // The tile object is stored before OnInitialize runs, because subclasses read it there
            // to cast it and filter results.
            this.tileObject = tileObject;
            OnInitialize();
        }

        public virtual void OnReset()
        {
        }

        public void Reset()
        {
            OnReset();
        }

        protected bool IsResultForMe(ITileObjectResult gameResult)
        {
            // Uses reference equality, so only results carrying this exact tile object instance
            // match.
            return gameResult.TileObject == tileObject;
        }
    }
}

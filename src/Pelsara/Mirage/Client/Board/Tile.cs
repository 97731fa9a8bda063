/*
 * Models one board cell and the single tile object on it, kept in step with the game result queue.
 * Spawn results addressed to this tile put the new object here. Destroy, advance and push results
 * for the current occupant clear the cell, and advance and push then place the object on the
 * result's tile. Board code reads the occupant through typed accessors that yield null when the
 * cell is empty or holds another kind of object.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Results;
namespace Pelsara.Mirage.Client.Board
{
    public class Tile : ClientModel<Tile>
    {
        private IntVector2 coordinates;
        private TileObject tileObject;

        protected ServiceReference<IGameService> gameService;

        public Tile(string id, IntVector2 coordinates) : base(id)
        {
            this.coordinates = coordinates;
            var gameResultQueue = gameService.Reference.GameResultQueue;
            // Spawns are matched by destination tile, because the object is not here yet. Destroy,
            // advance and push are matched by the current occupant, since for advance and push the
            // result's Tile is where the object goes, not where it was.
            gameResultQueue.AddResultListener<UnitSpawned>(new InstantResultHandler<UnitSpawned>(this.OnTileObjectSpawned), new ResultValidator<UnitSpawned>(this.IsTileMe));
            gameResultQueue.AddResultListener<HeroSpawned>(new InstantResultHandler<HeroSpawned>(this.OnTileObjectSpawned), new ResultValidator<HeroSpawned>(this.IsTileMe));
            gameResultQueue.AddResultListener<BuildingSpawned>(new InstantResultHandler<BuildingSpawned>(this.OnTileObjectSpawned), new ResultValidator<BuildingSpawned>(this.IsTileMe));
            gameResultQueue.AddResultListener<TileObjectDestroyed>(new InstantResultHandler<TileObjectDestroyed>(this.OnTileObjectDestroyed), new ResultValidator<TileObjectDestroyed>(this.IsTileObjectMine));
            gameResultQueue.AddResultListener<TileObjectAdvanced>(new InstantResultHandler<TileObjectAdvanced>(this.OnTileObjectAdvanced), new ResultValidator<TileObjectAdvanced>(this.IsTileObjectMine));
            gameResultQueue.AddResultListener<TileObjectPushed>(new InstantResultHandler<TileObjectPushed>(this.OnTileObjectPushed), new ResultValidator<TileObjectPushed>(this.IsTileObjectMine));
        }

        public IntVector2 Coordinates
        {
            get
            {
                return coordinates;
            }
        }

        public TileObject TileObject
        {
            get
            {
                return tileObject;
            }
        }

        /// <summary>
        /// Each typed accessor casts the occupant with as, so it returns null both for an empty
        /// tile and for an occupant of another type.
        /// </summary>
        public Unit Unit
        {
            get
            {
                return tileObject as Unit;
            }
        }

        public Hero Hero
        {
            get
            {
                return tileObject as Hero;
            }
        }

        public Building Building
        {
            get
            {
                return tileObject as Building;
            }
        }

        public Base Base
        {
            get
            {
                return tileObject as Base;
            }
        }

        private void OnTileObjectSpawned(ITileObjectResult gameResult)
        {
            tileObject = gameResult.TileObject;
        }

        private void OnTileObjectDestroyed(TileObjectDestroyed gameResult)
        {
            RemoveTileObject();
        }

        private void OnTileObjectAdvanced(TileObjectAdvanced gameResult)
        {
            RemoveTileObject();
            // Clearing first and then placing on the destination moves the object; if the
            // destination is this same tile, the object ends up here again.
            gameResult.Tile.PlaceTileObject(gameResult.TileObject);
        }

        private void OnTileObjectPushed(TileObjectPushed gameResult)
        {
            RemoveTileObject();
            gameResult.Tile.PlaceTileObject(gameResult.TileObject);
        }

        private bool IsTileObjectMine(ITileObjectResult gameResult)
        {
            return gameResult.TileObject == tileObject;
        }

        private bool IsTileMe(ITileResult gameResult)
        {
            return gameResult.Tile == this;
        }

        public void PlaceTileObject(TileObject tileObject)
        {
            this.tileObject = tileObject;
        }

        public void RemoveTileObject()
        {
            tileObject = null;
        }
    }
}

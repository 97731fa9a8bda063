/*
 * Game result for a hero appearing on a tile. The tile is resolved by id, and a new Hero is built
 * from id, template, level and owner. Hero and TileObject return that same object.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("HeroSpawnedResult")]
    public class HeroSpawned : GameResult, IHeroResult, ITileObjectResult, ITileResult
    {
        private Hero hero;
        private Tile tile;

        public HeroSpawned(string heroId, string templateId, int level, string playerId, string tileId)
        {
            tile = ClientModel<Tile>.FromId(tileId);
			// The hero is created here rather than looked up, with null, -1 and StatusEffect.None
			// as fixed arguments.
			hero = new Hero(heroId, templateId, level, ClientModel<Player>.FromId(playerId), null, -1, StatusEffect.None);
		}

        public Hero Hero
        {
            get { return hero; }
        }

        public TileObject TileObject
        {
            get { return hero; }
        }

        public Tile Tile
        {
            get { return tile; }
        }
    }
}

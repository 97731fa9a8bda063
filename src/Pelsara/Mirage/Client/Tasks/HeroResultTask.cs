/*
 * Base class for tasks bound to a hero. It casts the tile object to Board.Hero and, after the base
 * initialization, caches that hero's visuals from the visuals manager.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Graphics;

namespace Pelsara.Mirage.Client.Tasks
{
    public class HeroResultTask : TileObjectResultTask
    {
        protected ServiceReference<VisualsManager> visualsManager;
        protected HeroVisuals heroVisuals;

        protected Board.Hero hero
        {
            // The cast throws InvalidCastException if the task is initialized with a tile object
            // that is not a hero.
            get { return (Board.Hero) tileObject; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            heroVisuals = visualsManager.Reference.GetHeroVisuals(hero);
        }
    }
}

/*
 * Four kinds of tile object: Unit, Hero, Building and Base.
 */
namespace Pelsara.Mirage.Client.Board
{
    public enum TileObjectType
    {
        Unit,
        Hero,
        Building,
        Base
    }
}

/*
 * The kinds a unit can belong to, with Structure and Base among them.
 */
namespace Pelsara.Mirage.Configs.Units
{
    public enum UnitType
    {
        Knight,
        Satyr,
        Rodent,
        Undead,
        Dwarf,
        Toad,
        Raven,
        Dragon,
        Construct,
        Structure,
        Base
    }
}

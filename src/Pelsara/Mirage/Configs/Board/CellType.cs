/*
 * Kinds of board cell: a normal cell or a blocked one.
 */
namespace Pelsara.Mirage.Configs.Board {
    public enum CellType {
        Normal,
        Blocked
    }
}

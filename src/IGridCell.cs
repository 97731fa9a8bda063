/// <summary>
/// Anything that sits at one integer cell of a grid.
/// </summary>
public interface IGridCell
{
    IntVector2 Coordinates { get; }
}

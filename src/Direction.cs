/// <summary>
/// Eight grid directions, listed clockwise starting from the top.
/// </summary>
public enum Direction
{
    Top,
    TopRight,
    Right,
    BottomRight,
    Bottom,
    BottomLeft,
    Left,
    TopLeft
}

/*
 * Maps integer cell coordinates of a placed, rotatable grid to world and UI positions.
 */
using UnityEngine;

public interface IGrid
{
    Vector3 Translation { get; set; }
    Vector3 Rotation { get; set; }
    float UnitWidth { get; }
    float UnitHeight { get; }

    Vector3 CoordinatesToWorldPosition(IntVector2 coordinates);
    Vector3 CoordinatesToUIPosition(IntVector2 coordinates);
}

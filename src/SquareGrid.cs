/*
 * Maps between integer grid coordinates and world space for a square grid whose cells are unitSize
 * wide on both axes. A coordinate's x goes to local x and its y to local z. A
 * translate-rotate-scale matrix built from the serialized fields then places that plane in the
 * world. The reverse path applies the inverse matrix and rounds to the nearest cell. Translation,
 * rotation and scale are read on every call, so setting them takes effect at once.
 */
using System;
using Pelsara.Mirage.Camera;
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Framework.UserInterface;

[Serializable]
public class SquareGrid : IGrid
{
    private ServiceReference<IWindowService> windowService;
    private ServiceReference<CameraController> cameraController;
    
    [SerializeField]
    private Vector3 translation;

    [SerializeField]
    private Vector3 rotation;

    [SerializeField]
    private Vector3 scale;

    [SerializeField]
    private float unitSize = 1;

    public Vector3 Translation
    {
        get
        {
            return translation;
        }
        set
        {
            translation = value;
        }
    }

    public Vector3 Rotation
    {
        get
        {
            return rotation;
        }
        set
        {
            rotation = value;
        }
    }

    public Vector3 Scale
    {
        get
        {
            return scale;
        }
        set
        {
            scale = value;
        }
    }

    public float UnitWidth
    {
        get{return unitSize;}
    }

    public float UnitHeight
    {
        get{return unitSize;}
    }

    public Vector3 SnapWorldPositionToGrid(Vector3 worldPosition)
    {
        var coordinates = WorldPositionToCoordinates(worldPosition);
        return CoordinatesToWorldPosition(coordinates);
    }

    /// <summary>
    /// For example, with unit size 1, no rotation, scale one and translation (1, 0, 0), coordinates
    /// (2, 3) give local (2, 0, 3) and world (3, 0, 3). The y of the result comes only from the
    /// matrix.
    /// </summary>
    public Vector3 CoordinatesToWorldPosition(IntVector2 coordinates)
    {
        Vector3 position;
        position = new Vector3();
        position.x = coordinates.x * UnitWidth;
        position.z = coordinates.y * UnitHeight;

        return Matrix4x4.TRS(this.translation, Quaternion.Euler(rotation), this.scale).MultiplyPoint3x4(position);
    }

    public Vector3 CoordinatesToUIPosition(IntVector2 coordinates)
    {
        Vector3 worldPosition = CoordinatesToWorldPosition(coordinates);
        // Goes through the world position and the active camera, so the result follows the camera.
        return windowService.Reference.RectTransform.ConvertToUIPosition(cameraController.Reference.ActiveCamera, worldPosition);
    }

    public IntVector2 WorldPositionToCoordinates(Vector3 worldPosition)
    {
        // Rounding picks the nearest cell, so any point within half a unit of a cell centre maps
        // to that cell. SnapWorldPositionToGrid is this followed by CoordinatesToWorldPosition.
        var inverseMatrix = Matrix4x4.TRS(this.translation, Quaternion.Euler(rotation), this.scale).inverse;
        worldPosition = inverseMatrix.MultiplyPoint3x4(worldPosition);
        return new IntVector2
        {
            x = Mathf.RoundToInt(worldPosition.x / UnitWidth),
            y = Mathf.RoundToInt(worldPosition.z / UnitHeight),
        };
    }

    public IntVector2 GetCoordinatesOfNeighbour(IGridCell origin, Direction direction)
    {
        var root = origin.Coordinates;
        switch(direction)
        {
        // Top means +1 on the grid y, which is local +z before the grid's rotation is applied.
        case Direction.Top:         return root + new IntVector2(0, 1);
        case Direction.TopRight:    return root + new IntVector2(1, 1);
        case Direction.Right:       return root + new IntVector2(1, 0);
        case Direction.BottomRight:    return root + new IntVector2(1, -1);
        case Direction.Bottom:        return root + new IntVector2(0, -1);
        case Direction.BottomLeft:    return root + new IntVector2(-1, -1);
        case Direction.Left:        return root + new IntVector2(-1, 0);
        case Direction.TopLeft:        return root + new IntVector2(-1, 1);
        }
        // Any other direction value returns the origin's own coordinates.
        return root;
    }

    public Quaternion GetRotation()
    {
        return Quaternion.Euler(rotation);
    }

    public void SetRotation(Quaternion rotation)
    {
        // Stores the Euler angles as Unity reports them, which can differ from the angles first
        // given while describing the same rotation.
        this.rotation = rotation.eulerAngles;
    }
}

/*
 * An integer 2D vector for grid cells, with unit steps, component-wise addition and subtraction,
 * and value equality that lets it serve as a dictionary key.
 */
using System;

[Serializable]
public struct IntVector2
{
    /// <summary>
    /// Forward and Back run along y, Left and Right along x.
    /// </summary>
    public static readonly IntVector2 Forward = new IntVector2(0, 1);
    public static readonly IntVector2 Back = new IntVector2(0, -1);
    public static readonly IntVector2 Left = new IntVector2(-1, 0);
    public static readonly IntVector2 Right = new IntVector2(1, 0);

    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Each component reduced to its sign: the step towards this vector.
    /// </summary>
    public IntVector2 Normalized
    {
        get
        {
            // Math.Sign gives -1, 0 or 1 per component, so (3, -5) becomes (1, -1) and (0, 7)
            // becomes (0, 1).
            return new IntVector2(Math.Sign(x), Math.Sign(y));
        }
    }

    public static IntVector2 operator +(IntVector2 a, IntVector2 b)
    {
        return new IntVector2(a.x + b.x, a.y + b.y);
    }

    public static IntVector2 operator -(IntVector2 a, IntVector2 b)
    {
        return new IntVector2(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(IntVector2 a, IntVector2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(IntVector2 a, IntVector2 b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        // Null or a boxed value of another type compares unequal rather than failing the cast.
        return obj is IntVector2 && this == (IntVector2)obj;
    }

    public override int GetHashCode()
    {
        // Multiplication binds tighter than ^, so this is (x * 397) ^ y; e.g. (1, 2) hashes to 397
        // ^ 2 = 399.
        return x * 397 ^ y;
    }

    public override string ToString()
    {
        return string.Format("({0}, {1})", x, y);
    }
}

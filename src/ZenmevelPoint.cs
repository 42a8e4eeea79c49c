/*
 * Holds an integer 2D point with value equality, a factory, and conversion to a Unity Vector2.
 */
using UnityEngine;

/// <summary>
/// A point in whole pixels (or sim units)
/// </summary>
public struct ZenmevelPoint
{
    public int X;
    public int Y;

    public static ZenmevelPoint Create(int X, int Y)
    {
        ZenmevelPoint point;
        point.X = X;
        point.Y = Y;
        return point;
    }

    public Vector2 ToVector2()
    {
        return new Vector2(X, Y);
    }

    public static bool operator ==(ZenmevelPoint A, ZenmevelPoint B) { return A.X == B.X && A.Y == B.Y; }
    public static bool operator !=(ZenmevelPoint A, ZenmevelPoint B) { return !(A == B); }

    public override bool Equals(object obj)
    {
        // Any object that is not a ZenmevelPoint, null included, is unequal.
        return obj is ZenmevelPoint && this == (ZenmevelPoint)obj;
    }

    public override int GetHashCode()
    {
        // The point (2, 3) hashes to 2 * 31 + 3 = 65, and equal points always hash alike.
        return X * 31 + Y;
    }
}

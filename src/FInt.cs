/*
 * Keeps a number as a long count of thousandths, so arithmetic and comparisons are integer
 * operations on RawValue.
 */
using System;

/// <summary>
/// A fixed-point number with three decimal places, so that the simulation does the same arithmetic everywhere
/// </summary>
public struct FInt
{
    /// <summary>
    /// One whole unit is 1000 raw, so raw 1500 means 1.5.
    /// </summary>
    public const long SCALE = 1000;

    public long RawValue;

    public static FInt CreateFromRaw(long Raw)
    {
        FInt result;
        result.RawValue = Raw;
        return result;
    }

    public static FInt CreateFromDoubleNonSim(double Value)
    {
        return CreateFromRaw((long)Math.Round(Value * SCALE));
    }

    public int IntValue
    {
        // Integer division truncates toward zero: raw 2999 gives 2, and raw -1500 gives -1.
        get { return (int)(RawValue / SCALE); }
    }

    public double ToDoubleNonSim()
    {
        return (double)RawValue / SCALE;
    }

    public float ToFloatNonSim()
    {
        return (float)RawValue / SCALE;
    }

    public static implicit operator FInt(int Value)
    {
        // SCALE is long, so the multiplication happens in long.
        return CreateFromRaw(Value * SCALE);
    }

    public static FInt operator +(FInt A, FInt B) { return CreateFromRaw(A.RawValue + B.RawValue); }
    public static FInt operator -(FInt A, FInt B) { return CreateFromRaw(A.RawValue - B.RawValue); }
    /// <summary>
    /// The raw product carries the scale twice, so it is divided once: 1.5 * 2 is 1500 * 2000 /
    /// 1000 = 3000, and leftover thousandths truncate.
    /// </summary>
    public static FInt operator *(FInt A, FInt B) { return CreateFromRaw(A.RawValue * B.RawValue / SCALE); }
    /// <summary>
    /// Scaling the dividend first keeps three decimals: 3 / 2 is 3000 * 1000 / 2000 = 1500.
    /// </summary>
    public static FInt operator /(FInt A, FInt B) { return CreateFromRaw(A.RawValue * SCALE / B.RawValue); }

    public static bool operator <(FInt A, FInt B) { return A.RawValue < B.RawValue; }
    public static bool operator >(FInt A, FInt B) { return A.RawValue > B.RawValue; }
    public static bool operator <=(FInt A, FInt B) { return A.RawValue <= B.RawValue; }
    public static bool operator >=(FInt A, FInt B) { return A.RawValue >= B.RawValue; }
    public static bool operator ==(FInt A, FInt B) { return A.RawValue == B.RawValue; }
    public static bool operator !=(FInt A, FInt B) { return A.RawValue != B.RawValue; }

    public override bool Equals(object obj)
    {
        return obj is FInt && ((FInt)obj).RawValue == RawValue;
    }

    public override int GetHashCode()
    {
        return RawValue.GetHashCode();
    }
}

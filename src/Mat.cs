using System;

/// <summary>
/// Constants for FInt arithmetic
/// </summary>
public static class Mat
{
    public static readonly FInt Zero = 0;
    public static readonly FInt One = 1;
    /// <summary>
    /// A full turn in radians, kept as a double rather than an FInt.
    /// </summary>
    public const double TwoPID = Math.PI * 2;
}

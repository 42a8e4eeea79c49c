/*
 * Holds an integer rectangle with its right and bottom edges derived from position and size, plus
 * one shared empty Unity Rect.
 */
using UnityEngine;

/// <summary>
/// A rectangle in whole pixels
/// </summary>
public struct ZenmevelRectangle
{
    public int X;
    public int Y;
    public int Width;
    public int Height;

    /// <summary>
    /// Being static and readonly, this one empty value is shared by every use.
    /// </summary>
    public static readonly Rect UnityRect_Empty = new Rect(0, 0, 0, 0);

    public int Right
    {
        // X 10 and Width 5 give Right 15.
        get { return X + Width; }
    }

    public int Bottom
    {
        // Y 20 and Height 8 give Bottom 28.
        get { return Y + Height; }
    }

    public static ZenmevelRectangle Create(int X, int Y, int Width, int Height)
    {
        ZenmevelRectangle rectangle;
        rectangle.X = X;
        rectangle.Y = Y;
        rectangle.Width = Width;
        rectangle.Height = Height;
        return rectangle;
    }
}

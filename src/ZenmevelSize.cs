/// <summary>
/// A width and height in whole pixels
/// </summary>
public struct ZenmevelSize
{
    public int Width;
    public int Height;

    /// <summary>
    /// Copies both values as given, with no check, so zero or negative sizes pass through.
    /// </summary>
    public static ZenmevelSize Create(int Width, int Height)
    {
        ZenmevelSize size;
        size.Width = Width;
        size.Height = Height;
        return size;
    }
}

/// <summary>
/// A shake that swings from side to side for a number of updates
/// </summary>
public class Shaker
{
    public int ShakeCount;
    public int ShakeOffset;
    private readonly int magnitude;

    public Shaker(int ShakeCount, int Magnitude)
    {
        this.ShakeCount = ShakeCount;
        this.magnitude = Magnitude;
    }

    /// <summary>
    /// Example: Shaker(3, 5) gives offsets +5, -5, 0, and 0 from then on.
    /// </summary>
    public void Update()
    {
        if (ShakeCount > 0)
            ShakeCount--;
        if (ShakeCount <= 0)
            ShakeOffset = 0;
        else
            ShakeOffset = ShakeCount % 2 == 0 ? magnitude : -magnitude;
    }
}

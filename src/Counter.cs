/// <summary>
/// Counts calls and reports ready on every Nth one
/// </summary>
public class Counter
{
    private readonly int frames;
    private int remaining;

    public Counter(int Frames)
    {
        this.frames = Frames;
        this.remaining = Frames;
    }

    public bool IsReady()
    {
        // Returns true on the Nth call, then reloads. A count of 1 or less is ready on every call.
        remaining--;
        if (remaining > 0)
            return false;
        remaining = frames;
        return true;
    }
}

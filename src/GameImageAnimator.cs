using System.Collections.Generic;

/// <summary>
/// Steps through the frames of an animation: a global animator loops for everyone who shows it, a copy plays once
/// </summary>
public class GameImageAnimator
{
    private const int CALLS_PER_FRAME = 2;

    private List<GameImage> frames;
    private int callCount;
    public bool IsGlobal;
    public bool HasReachedEnd;

    public GameImageAnimator(List<GameImage> Frames, bool IsGlobal)
    {
        this.frames = Frames;
        this.IsGlobal = IsGlobal;
    }

    public GameImage CurrentImage
    {
        get
        {
            if (this.frames.Count == 0)
                return null;
            // Each frame lasts CALLS_PER_FRAME steps. With 3 frames, steps 0–1 show frame 0, 2–3
            // show frame 1 and 4–5 show frame 2; any larger count clamps to the last frame.
            int index = this.callCount / CALLS_PER_FRAME;
            return this.frames[index < this.frames.Count ? index : this.frames.Count - 1];
        }
    }

    public GameImageAnimator GetCopy(bool IsGlobal)
    {
        return new GameImageAnimator(this.frames, IsGlobal);
    }

    /// <summary>
    /// Moves the animation on by one step
    /// </summary>
    public void SetAnimation()
    {
        this.callCount++;
        // With 3 frames, step 6 wraps a global animator back to 0. A copy instead parks on step 5,
        // the last frame, and flags the end.
        if (this.callCount >= this.frames.Count * CALLS_PER_FRAME)
        {
            if (this.IsGlobal)
                this.callCount = 0;
            else
            {
                this.callCount = this.frames.Count * CALLS_PER_FRAME - 1;
                this.HasReachedEnd = true;
            }
        }
    }

    public void Destroy()
    {
        // A new empty list is assigned rather than clearing the old one, because copies share the
        // same frame list.
        this.frames = new List<GameImage>();
        this.HasReachedEnd = true;
    }
}

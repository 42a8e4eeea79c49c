/// <summary>
/// Two values kept together
/// </summary>
public class Pair<TLeft, TRight>
{
    public TLeft LeftItem;
    public TRight RightItem;

    /// <summary>
    /// Sets both fields at once. They stay public and can be changed afterwards.
    /// </summary>
    public static Pair<TLeft, TRight> Create(TLeft Left, TRight Right)
    {
        return new Pair<TLeft, TRight> { LeftItem = Left, RightItem = Right };
    }
}

/// <summary>
/// Key binds that GameDisplay reads under their own names; each one is the KeyBind it stands for
/// </summary>
public enum KeyBindType
{
    /// <summary>
    /// Each value equals its KeyBind, so casting between the two keeps the meaning.
    /// </summary>
    ClearStreams = KeyBind.None,
    FastForward = KeyBind.SpeedUpBlocks,
    FastForward2 = KeyBind.TertiarySpeedUpBlocks,
    UltraFastForward2 = KeyBind.SecondaryMakeSpeedUpBlocksUltraFast,
    UltraFastForward4 = KeyBind.TertiaryMakeSpeedUpBlocksUltraFast
}

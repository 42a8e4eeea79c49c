/*
 * Pairs display text and an optional image with an arbitrary value. Empty is one shared instance
 * with empty text and a null Image and Value.
 */
using System;

public class StringValue
{
    #region Instance Properties
    public string Text = String.Empty;
    public GameImage Image;
    public object Value;
    #endregion
    #region Static Properties
    public static StringValue Empty = new StringValue(String.Empty, null);
    #endregion

    #region Constructors
    public StringValue(GameImage Image, string Text, object Value)
    {
        this.Image = Image;
        this.Text = Text;
        this.Value = Value;
    }

    public StringValue(string Text, object Value)
    {
        this.Text = Text;
        this.Value = Value;
    }
    #endregion
}

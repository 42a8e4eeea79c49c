using UnityEngine;

/// <summary>
/// A window to be opened at the end of the GUI pass, such as the list of an expanded dropdown
/// </summary>
public class QueuedUnityWindow
{
    public int ID;
    public Rect Bounds;
    /// <summary>
    /// Unity's GUI.Window calls this with ID to draw the contents. ID must be unique among the
    /// windows of one GUI pass.
    /// </summary>
    public GUI.WindowFunction Function;
    public string Text;

    public QueuedUnityWindow(int ID, Rect Bounds, GUI.WindowFunction Function, string Text)
    {
        this.ID = ID;
        this.Bounds = Bounds;
        this.Function = Function;
        this.Text = Text;
    }
}

/*
 * A single window with a multiplayer title label, a fixed "Not Yet Implemented" label and a Back
 * button that returns to MainMenu. It is sized to its controls and centered once, at init.
 */
using UnityEngine;

public class LoadingWindow : AbstractZenmevelWindow
{
    private LoadingWindow()
    {
    }
    public static LoadingWindow Instance = new LoadingWindow();

    protected override void SubclassInit()
    {
        this.AddLabel(200, 20, Language.Current.GetValue("MainMenuMultiplayer"));
        this.AddLabel(260, 20, "Not Yet Implemented");
        this.AddButton(100, 26, Language.Current.GetValue("Back"), ProcessClick_Back);
        this.SetFromControls();
        this.CenterWindow();
    }

    /// <summary>
    /// All windows are hidden first, so only MainMenu is left open.
    /// </summary>
    private void ProcessClick_Back()
    {
        ZenmevelGUIManager.Instance.HideAllWindows();
        ZenmevelGUIManager.Instance.ShowWindow(MainMenu.Instance);
    }

    public void SetStatusAndDoEvents(string Status)
    {
    }
}

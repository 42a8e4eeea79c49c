/*
 * Singleton full-screen title menu with a header, three tutorial buttons and Back. Each tutorial
 * button opens PuzzleMenu with its level set, or plays the "Buzz" sound and stays here when that
 * set is null. Back returns to MainMenu. The buttons are refitted to the screen and restacked in
 * SubclassPreRender, not laid out once in SubclassInit.
 */
using ZenmevelDataLayer;
using UnityEngine;

public class TutorialsMenu : AbstractZenmevelWindow
{
    public static TutorialsMenu Instance = new TutorialsMenu();

    private TutorialsMenu() : base()
    {
        this.AllowsTitleScreenWindowOpeningButtons = true;
    }

    protected override void SubclassInit()
    {
        AddLabel(100, 20, Language.Current.GetValue("TutorialsMenuH"), FontType.BlackSemiSmall);

        AddFreestandingButton(Language.Current.GetValue("TutorialsMenu_Basic"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange, ProcessClick_Basic);
        AddFreestandingButton(Language.Current.GetValue("TutorialsMenu_Advanced"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange, ProcessClick_Advanced);
        AddFreestandingButton(Language.Current.GetValue("TutorialsMenu_SpecialBlocks"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange, ProcessClick_SpecialBlocks);

        AddFreestandingButton(Language.Current.GetValue("Back"), GameDisplay.STYLE_FREESTANDING_SMALL_BUTTON, ColorMath.RoyalBlue, ProcessClick_Back);

        // No window background is drawn; the menu covers the whole screen.
        this.IsWindowBackgroundDrawn = false;
        FillScreen();
    }

    protected override void SubclassPreRender()
    {
        // Refits to the screen and restacks the buttons above GameDisplay's bottomButtonMinY on
        // every pre-render pass.
        FillScreen();

        StaggerControlsFromBottomBottomRight(GameDisplay.Instance.bottomButtonMinY, 600, 130, 45, 15, 200, 60, true, false, false);
    }

    private void ProcessClick_Basic()
    {
        // A null level set gives audible feedback and leaves this menu open. Otherwise all windows
        // are hidden before PuzzleMenu is shown; in the reverse order the newly shown menu would
        // be hidden too.
        if (GameLevelSet.TutorialsBasic == null)
        {
            Game.Instance.PlaySound("Buzz");
        }
        else
        {
            ZenmevelGUIManager.Instance.HideAllWindows();
            PuzzleMenu.Instance.Show(GameLevelSet.TutorialsBasic);
        }
    }

    private void ProcessClick_Advanced()
    {
        if (GameLevelSet.TutorialsAdvanced == null)
        {
            Game.Instance.PlaySound("Buzz");
        }
        else
        {
            ZenmevelGUIManager.Instance.HideAllWindows();
            PuzzleMenu.Instance.Show(GameLevelSet.TutorialsAdvanced);
        }
    }

    private void ProcessClick_SpecialBlocks()
    {
        if (GameLevelSet.TutorialsSpecialBlock == null)
        {
            Game.Instance.PlaySound("Buzz");
        }
        else
        {
            ZenmevelGUIManager.Instance.HideAllWindows();
            PuzzleMenu.Instance.Show(GameLevelSet.TutorialsSpecialBlock);
        }
    }

    /// <summary>
    /// Hides every window, including this one, before MainMenu is shown.
    /// </summary>
    private void ProcessClick_Back()
    {
        ZenmevelGUIManager.Instance.HideAllWindows();
        ZenmevelGUIManager.Instance.ShowWindow(MainMenu.Instance);
    }

    /// <summary>
    /// Left empty because this menu has no per-show state to refresh.
    /// </summary>
    protected override void SubclassPreShow()
    {
    }
}

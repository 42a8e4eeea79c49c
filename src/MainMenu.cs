/*
 * A full-screen title menu, held as a single instance, with three large buttons. Each one hides
 * all windows and then opens QuickGameMenu, LevelsMenu or TutorialsMenu. It uses the same
 * background-free, bottom-right staggered layout as LevelsMenu with identical arguments, so the
 * two menus place their buttons alike.
 */
using UnityEngine;

public class MainMenu : AbstractZenmevelWindow
{
    private MainMenu()
    {
        AllowsTitleScreenWindowOpeningButtons = true;
    }
    public static MainMenu Instance = new MainMenu();

    protected override void SubclassInit()
    {
        // The labels come from Language.CurrentWebDemo, except the tutorials label, which uses
        // Language.Current.
        AddFreestandingButton(Language.CurrentWebDemo.GetValue("WebDemo_LiteGame"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                          () =>
                          {
                              ZenmevelGUIManager.Instance.HideAllWindows();
                              ZenmevelGUIManager.Instance.ShowWindow(QuickGameMenu.Instance);
                          });
        AddFreestandingButton(Language.CurrentWebDemo.GetValue("WebDemo_Levels"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                          () =>
                          {
                              ZenmevelGUIManager.Instance.HideAllWindows();
                              ZenmevelGUIManager.Instance.ShowWindow(LevelsMenu.Instance);
                          });
        AddFreestandingButton(Language.Current.GetValue("MainMenuTutorials"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                          () =>
                          {
                              ZenmevelGUIManager.Instance.HideAllWindows();
                              ZenmevelGUIManager.Instance.ShowWindow(TutorialsMenu.Instance);
                          });
        IsWindowBackgroundDrawn = false;
        this.FillScreen();
    }

    protected override void SubclassPreRender()
    {
        // The layout runs on every render so the buttons follow the screen size and
        // GameDisplay.Instance.bottomButtonMinY.
        this.FillScreen();
        this.StaggerControlsFromBottomBottomRight(GameDisplay.Instance.bottomButtonMinY, 600, 130, 45, 15, 200, 60, true, false, false);
    }
    protected override void SubclassPreShow()
    {
    }
}

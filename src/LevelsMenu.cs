/*
 * A full-screen title menu, held as a single instance, with three large buttons that open
 * PuzzleMenu for the demo puzzles, the action sampler or the adventure level set, plus a Back
 * button to MainMenu. Button text comes from Language.CurrentWebDemo, except Back. Each render
 * refills the screen and stacks the buttons from the bottom right.
 */
using UnityEngine;

public class LevelsMenu : AbstractZenmevelWindow
{
    public static LevelsMenu Instance = new LevelsMenu();

    protected override void SubclassInit()
    {
        AddLabel(200, 20, Language.CurrentWebDemo.GetValue("LevelsH"), FontType.BlackSemiSmall);
        AddFreestandingButton(Language.CurrentWebDemo.GetValue("WebDemo_Brainteasers"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                              () =>
                              {
                                  ZenmevelGUIManager.Instance.HideAllWindows();
                                  PuzzleMenu.Instance.Show(GameLevelSet.DemoPuzzles);
                              });
        AddFreestandingButton(Language.CurrentWebDemo.GetValue("WebDemo_ActionSampler"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                              () =>
                              {
                                  // The sampler is checked before any window is hidden. A null
                                  // set, or a set whose first file name is still empty after a
                                  // reload, makes the click do nothing and leaves this menu
                                  // showing.
                                  GameLevelSet set = GameLevelSet.Sampler;

                                  if (set == null) return;
                                  // An empty file list is reloaded once before it is checked.
                                  if (set.levelFileNamesAll.Count == 0) set.ResetLevels();
                                  if (set.levelFileNamesAll.Count > 0 && set.levelFileNamesAll[0] != string.Empty)
                                  {
                                      ZenmevelGUIManager.Instance.HideAllWindows();
                                      PuzzleMenu.Instance.Show(set);
                                  }
                              });
        AddFreestandingButton(Language.CurrentWebDemo.GetValue("WebDemo_Adventure"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                              () =>
                              {
                                  ZenmevelGUIManager.Instance.HideAllWindows();
                                  PuzzleMenu.Instance.Show(GameLevelSet.Adventure);
                              });
        AddFreestandingButton(Language.Current.GetValue("Back"), GameDisplay.STYLE_FREESTANDING_SMALL_BUTTON, ColorMath.RoyalBlue,
                              ProcessClick_Back);
        // The window background is not drawn, so only the label and the free-standing buttons
        // appear over the screen.
        IsWindowBackgroundDrawn = false;
        this.FillScreen();
    }

    protected override void SubclassPreRender()
    {
        // Filling the screen and re-laying out on every render keeps the buttons anchored when the
        // screen size changes.
        this.FillScreen();
        this.StaggerControlsFromBottomBottomRight(GameDisplay.Instance.bottomButtonMinY, 600, 130, 45, 15, 200, 60, true, false, false);
    }

    private void ProcessClick_Back()
    {
        ZenmevelGUIManager.Instance.HideAllWindows();
        ZenmevelGUIManager.Instance.ShowWindow(MainMenu.Instance);
    }

    private LevelsMenu()
    {
        AllowsTitleScreenWindowOpeningButtons = true;
    }

    protected override void SubclassPreShow()
    {
    }
}

/*
 * Lists the puzzles of one GameLevelSet as buttons and starts the chosen level. Show stores the
 * set and makes the window visible, and SubclassPreShow then fills the buttons from the set's
 * display names. A click loads the matching file and records the set, which lets
 * ShowUsingLevelSetLastUsedToActuallyStartGame return to it later. Hovering over a button loads
 * that level's board for a preview tooltip.
 */
using UnityEngine;

public class PuzzleMenu : AbstractZenmevelWindow
{
  #region Singleton Pattern

  private PuzzleMenu()
    : base()
  {
    AllowsSettingsButton = true;
  }

  public static PuzzleMenu Instance = new PuzzleMenu();

  #endregion Singleton Pattern

  #region Fields

  private GameLevelSet levelSet;
  public GameLevelSet LevelSetLastUsedToActuallyStartGame;
  private ZenmevelButtonSet<string> puzzleDisplayNames;
  private const int minimumButtonWidth = 10;
  private const int maximumButtonWidth = 280;

  #endregion Fields

  #region Methods

  protected override void SubclassInit()
  {
    ToolbarText = Language.Current.GetValue( "SinglePlayer_Puzzles" );

    // Back goes to TutorialsMenu or LevelsMenu, depending on whether the current set is a
    // tutorial.
    AddButton( 100, 26, Language.Current.GetValue( "Back" ), () =>
    {
      ZenmevelGUIManager.Instance.HideAllWindows();

      if (levelSet.IsTutorial)
      {
        ZenmevelGUIManager.Instance.ShowWindow( TutorialsMenu.Instance );
      }
      else
      {
        ZenmevelGUIManager.Instance.ShowWindow( LevelsMenu.Instance );
      }
    });

    AddLabel( 100, 20, string.Empty );

    puzzleDisplayNames = AddButtonSet<string>(400, 520, 26, null, ( string item ) =>
    {
      if (item == null)
      {
        return;
      }

      if (!levelSet.levelDisplayNamesToFilenameMapping.ContainsKey( item ))
      {
        return;
      }

      Game.Instance.LoadLevelForPlay( "Logic/LevelFolders/" + levelSet.LevelSetFolder + "/" + levelSet.levelDisplayNamesToFilenameMapping[item], false );
      LevelSetLastUsedToActuallyStartGame = levelSet;
    },
     ( string item ) =>
    {
      return ZenmevelGUIManager.Instance.GetNextFreeGUIContent( item );
    });


    puzzleDisplayNames.SetGetGUIStyleForItemDelegate( ( string item ) =>
    {
      if (item == null)
      {
        return null;
      }

      if (!levelSet.levelDisplayNamesToFilenameMapping.ContainsKey( item ))
      {
        return null;
      }

      return null;
    });

    puzzleDisplayNames.SetItemMouseoverDelegate( ( string Item ) =>
    {
      if (Item == null)
      {
        return;
      }

      if (ZenmevelGUIManager.Instance.GetIsPopupBlockingOtherInput())
      {
        return;
      }

      if (levelSet == null)
      {
        return;
      }

      if (!levelSet.levelDisplayNamesToFilenameMapping.ContainsKey( Item ))
      {
        return;
      }

      string levelFileName = levelSet.levelDisplayNamesToFilenameMapping[Item];
      if (levelFileName == null || levelFileName == string.Empty) return;

      // The file name goes to InputHandling on every hover. A board is loaded and the tooltip
      // shown only while the tooltip display is hidden, placed 30 units right of the window's
      // right edge.
      InputHandling.Instance.LevelFileNameForLevelPreviewTooltip = levelFileName;

      if (!AdventureMapNodeTooltipDisplay.Instance.IsVisible)
      {
        string levelFullyQualifiedPath = levelSet.GetLevelFilePathRelativeToApplicationDataFolder( levelFileName );
        if (levelFullyQualifiedPath == null || levelFullyQualifiedPath == string.Empty) return;

        var board = GameBoard.Load( 0 , levelFullyQualifiedPath, false );
        if (board == null)
        {
          return;
        }

        AdventureMapNodeTooltipDisplay.Instance.Show( board, (int)Bounds.xMax + 30, (int)Bounds.y);
      }
    } );

    base.SetFromControls();
    CenterWindow();
  }

  public void Show(GameLevelSet LevelSet)
  {
    // The set is stored even when it is null, but the window is made visible only for a non-null
    // set.
    levelSet = LevelSet;

    if (LevelSet == null) return;

    IsVisible = true;
  }

  public void ShowUsingLevelSetLastUsedToActuallyStartGame()
  {
    if (LevelSetLastUsedToActuallyStartGame == null)
    {
      ZenmevelGUIManager.Instance.ShowWindow( MainMenu.Instance );
    }
    else
    {
      Show( LevelSetLastUsedToActuallyStartGame );
    }
  }

  protected override void SubclassPreShow()
  {
    if (levelSet.IsTutorial)
    {
      ToolbarText = Language.Current.GetValue( "TutorialsMenuH" );
    }
    else
    {
      ToolbarText = Language.Current.GetValue( "SinglePlayer_Puzzles" );
    }

    // A set with no mapped names is reset before its display names are handed to the button set.
    if (levelSet.levelDisplayNamesToFilenameMapping.Count == 0)
    {
      levelSet.ResetLevels();
    }

    puzzleDisplayNames.SetItems( levelSet.levelDisplayNamesForDisplay );
  }
  #endregion Methods
}

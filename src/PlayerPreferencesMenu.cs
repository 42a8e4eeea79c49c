/*
 * Edits the local player settings: names and handicaps for two players, whether the second player
 * takes part, and which board the mouse and keyboard control. Each show rebuilds the controls from
 * Game.Instance.GameSettings.PlayerPreferencesList after padding it to two entries.
 * ProcessClick_Save writes the controls back into that list and the settings.
 * ShowAndReturnToCurrentWindowWhenDone records the windows that were open, and both Save and
 * Cancel restore them, or MainMenu if there were none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerPreferencesMenu : AbstractZenmevelWindow
{
  #region Singleton Pattern

  private PlayerPreferencesMenu()
    : base()
  {
  }

  /// <summary>
  /// Single shared instance; the constructor is private, so other code reaches the window only
  /// through this field.
  /// </summary>
  public static PlayerPreferencesMenu Instance = new PlayerPreferencesMenu();

  #endregion Singleton Pattern

  #region Fields

  private ZenmevelTextbox primaryPlayerName;
  private ZenmevelHorizontalSlider<int> primaryPlayerHandicap;
  private ZenmevelTextbox secondaryPlayerName;
  private ZenmevelToggle secondaryPlayerIsEnabled;
  private ZenmevelHorizontalSlider<int> secondaryPlayerHandicap;
  private ZenmevelToggle mouseAssignedToLeftBoardToggle;
  private ZenmevelToggle keyboardAssignedToLeftBoardToggle;

  private ZenmevelButton btnCancel;
  private ZenmevelButton btnSave;

  /// <summary>
  /// Windows that were visible when ShowAndReturnToCurrentWindowWhenDone ran, not counting this
  /// one. Both button handlers reshow them and then empty the list; an empty list sends them to
  /// MainMenu instead.
  /// </summary>
  private readonly List<AbstractZenmevelWindow> windowsVisibleOnLastShow = new List<AbstractZenmevelWindow>();
  /// <summary>
  /// Read in SubclassPreShow to leave out the second player's controls, and in ProcessClick_Save to
  /// force the second player off; set it before the window is shown.
  /// </summary>
  public bool ForceOnlyOnePlayer = false;

  #endregion Fields

  #region Methods

  protected override void SubclassInit()
  {
  }

  protected override void SubclassPreShow()
  {
    ClearAndResetWindowContent();
    ToolbarText = Language.Current.GetValue( "PlayerPreferences" );

    List<int> handicapList = new List<int>();

    // Handicap choices run from -300 to 300 in steps of 10, which gives 61 values with 0 in the
    // middle.
    for (int i = -300; i <= 300; i += 10)
    {
      handicapList.Add( i );
    }

    // Padding keeps indexes 0 and 1 valid here and in ProcessClick_Save. A null list becomes
    // empty, an empty list gets a primary entry, and the resulting count of one then gets a
    // secondary entry, so both defaults are added in one pass.
    if (Game.Instance.GameSettings.PlayerPreferencesList == null)
    {
      Game.Instance.GameSettings.PlayerPreferencesList = new List<PlayerPreferences>();
    }

    if (Game.Instance.GameSettings.PlayerPreferencesList.Count == 0)
    {
      PlayerPreferences defaultPrimaryPlayerPreferences = PlayerPreferences.CreateDefaultPrimaryPlayerPreferences();
      defaultPrimaryPlayerPreferences.AssignRandomName( Game.Instance.GameSettings.PlayerPreferencesList );
      Game.Instance.GameSettings.PlayerPreferencesList.Add( defaultPrimaryPlayerPreferences );
    }

    if (Game.Instance.GameSettings.PlayerPreferencesList.Count == 1)
    {
      PlayerPreferences defaultSecondaryPlayerPreferences = PlayerPreferences.CreateDefaultSecondaryPlayerPreferences();
      defaultSecondaryPlayerPreferences.AssignRandomName( Game.Instance.GameSettings.PlayerPreferencesList );
      Game.Instance.GameSettings.PlayerPreferencesList.Add( defaultSecondaryPlayerPreferences );
    }

    PlayerPreferences primaryPlayerPreferences = Game.Instance.GameSettings.PlayerPreferencesList[0];
    PlayerPreferences secondaryPlayerPreferences = Game.Instance.GameSettings.PlayerPreferencesList[1];


    AddLabel( 250, 20, Language.Current.GetValue( "PrimaryPlayer" ) );
    AddLabel( 250, 20, Language.Current.GetValue( "PlayerName" ) );
    primaryPlayerName = this.AddTextbox( 250, 26, string.Empty );
    primaryPlayerName.MaxTextLength = 20;
    AddLabel( 250, 20, string.Empty );
    AddLabel( 250, 20, Language.Current.GetValue( "PlayerHandicap" ) );
    primaryPlayerHandicap = AddHorizontalSlider<int>( 250, 20, 50, handicapList, null, Item => Item.ToString() + "%" );
    primaryPlayerHandicap.SetMouseoverDelegate( () => { ZenmevelGUIManager.Instance.AddToolTipLine( Language.Current.GetValue( "PlayerHandicap_ToolTip" ) ); } );

    primaryPlayerName.SetText( primaryPlayerPreferences.PlayerName );
    primaryPlayerHandicap.SetSelectedItem( primaryPlayerPreferences.HandicapPercent );

    if (!ForceOnlyOnePlayer)
    {
      // The mouse toggle sits in the first column; its callback ties it to the keyboard toggle
      // created further down.
      mouseAssignedToLeftBoardToggle = AddToggle( 300, 20, Language.Current.GetValue( "MouseAssignedToLeftBoard" ),
        NewValue => CheckNewValueOfDeviceToBoardMappingToggle( mouseAssignedToLeftBoardToggle ) );
    }

    if (ForceOnlyOnePlayer)
    {
      // The second player's controls and both device toggles are nulled rather than left pointing
      // at controls from an earlier show. ProcessClick_Save uses these null checks to know which
      // values to skip.
      secondaryPlayerName = null;
      secondaryPlayerIsEnabled = null;
      secondaryPlayerHandicap = null;
      mouseAssignedToLeftBoardToggle = null;
      keyboardAssignedToLeftBoardToggle = null;
    }
    else
    {
      EndLayoutColumnAndStartAnother();

      AddLabel( 250, 20, Language.Current.GetValue( "SecondaryPlayer" ) );
      AddLabel( 250, 20, Language.Current.GetValue( "PlayerName" ) );
      secondaryPlayerName = AddTextbox( 250, 26, string.Empty );
      secondaryPlayerName.MaxTextLength = 20;
      secondaryPlayerIsEnabled = AddToggle( 380, 20, Language.Current.GetValue( "PlayerIsEnabled" ), null );
      secondaryPlayerIsEnabled.SetMouseoverDelegate( () => { ZenmevelGUIManager.Instance.AddToolTipLine( Language.Current.GetValue( "PlayerIsEnabled_ToolTip" ) ); } );
      AddLabel( 250, 20, Language.Current.GetValue( "PlayerHandicap" ) );
      secondaryPlayerHandicap = AddHorizontalSlider<int>( 250, 20, 50, handicapList, null, Item => Item.ToString() + "%" );
      secondaryPlayerHandicap.SetMouseoverDelegate( () => { ZenmevelGUIManager.Instance.AddToolTipLine( Language.Current.GetValue( "PlayerHandicap_ToolTip" ) ); } );


      secondaryPlayerName.SetText( secondaryPlayerPreferences.PlayerName );
      secondaryPlayerIsEnabled.SetIsOn( secondaryPlayerPreferences.IsEnabled );
      secondaryPlayerHandicap.SetSelectedItem( secondaryPlayerPreferences.HandicapPercent );

      keyboardAssignedToLeftBoardToggle = AddToggle( 300, 20, Language.Current.GetValue( "KeyboardAssignedToLeftBoard" ),
        NewValue => CheckNewValueOfDeviceToBoardMappingToggle( keyboardAssignedToLeftBoardToggle ) );

      // The device toggles take their starting state from GameSettings only after both of them
      // exist.
      mouseAssignedToLeftBoardToggle.SetIsOn( Game.Instance.GameSettings.MouseAssignedToLeftBoard );
      keyboardAssignedToLeftBoardToggle.SetIsOn( Game.Instance.GameSettings.KeyboardAssignedToLeftBoard );
    }


    AddLabel( 100, 20, string.Empty );
    BeginRow();
    btnCancel = AddButton( 100, 26, Language.Current.GetValue( "Cancel" ), ProcessClick_Back );
    btnSave = AddButton( 100, 26, Language.Current.GetValue( "Save" ), ProcessClick_Save );
    EndRow();

    // Buttons are placed after SetFromControls because their positions come from the window's
    // Bounds width. With two columns the pair ends at the middle: width 600 and 100-wide buttons
    // put Cancel at 90 and Save at 200. With one column it is right-aligned with a 10-unit margin
    // and gap: width 300 puts Save at 190 and Cancel at 80.
    SetFromControls();
    if (secondaryPlayerName != null)
    {
      btnCancel.childBounds.x = (Bounds.width / 2) - (btnCancel.childBounds.width + 10 + btnSave.childBounds.width);
      btnSave.childBounds.x = btnCancel.childBounds.xMax + 10;
    }
    else
    {
      btnSave.childBounds.x = Bounds.width - 10 - btnSave.childBounds.width;
      btnCancel.childBounds.x = btnSave.childBounds.x - 10 - btnCancel.childBounds.width;
    }
    CenterWindow();
  }

  public void ShowAndReturnToCurrentWindowWhenDone()
  {
    windowsVisibleOnLastShow.Clear();

    foreach (AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows)
    {
      if (!window.IsVisible) continue;
      if (window == this) continue;
      windowsVisibleOnLastShow.Add( window );
    }

    ZenmevelGUIManager.Instance.HideAllWindows();
    ZenmevelGUIManager.Instance.ShowWindow( this );
  }

  /// <summary>
  /// Cancel writes nothing back, so the stored preferences are unchanged and the next show rebuilds
  /// the controls from them.
  /// </summary>
  private void ProcessClick_Back()
  {
    ZenmevelGUIManager.Instance.HideAllWindows();

    if (windowsVisibleOnLastShow.Count > 0)
    {
      foreach (AbstractZenmevelWindow window in windowsVisibleOnLastShow)
      {
        ZenmevelGUIManager.Instance.ShowWindow( window );
      }
      windowsVisibleOnLastShow.Clear();
    }
    else
    {
      ZenmevelGUIManager.Instance.ShowWindow( MainMenu.Instance );
    }
  }

  private void ProcessClick_Save()
  {
    // Relies on SubclassPreShow having padded the list to at least two entries.
    PlayerPreferences primaryPlayerPreferences = Game.Instance.GameSettings.PlayerPreferencesList[0];
    PlayerPreferences secondaryPlayerPreferences = Game.Instance.GameSettings.PlayerPreferencesList[1];
    #region Save PlayerName to PlayerPrefs
    string playerPreferencesName = this.primaryPlayerName.GetText();
    // The characters |, comma, ; and # are removed from the typed name, so "A|B#1" is stored as
    // "AB1".
    playerPreferencesName = playerPreferencesName.Replace( "|", string.Empty );
    playerPreferencesName = playerPreferencesName.Replace( ",", string.Empty );
    playerPreferencesName = playerPreferencesName.Replace( ";", string.Empty );
    playerPreferencesName = playerPreferencesName.Replace( "#", string.Empty );
    primaryPlayerPreferences.PlayerName = playerPreferencesName;
    #endregion Save PlayerName to PlayerPrefs

    primaryPlayerPreferences.SetHandicapPercent( primaryPlayerHandicap.GetSelectedItem() );

    // Null checks skip the second-player controls that SubclassPreShow did not create because
    // ForceOnlyOnePlayer was set.
    if (secondaryPlayerName != null)
    {
      playerPreferencesName = secondaryPlayerName.GetText();
      playerPreferencesName = playerPreferencesName.Replace( "|", string.Empty );
      playerPreferencesName = playerPreferencesName.Replace( ",", string.Empty );
      playerPreferencesName = playerPreferencesName.Replace( ";", string.Empty );
      playerPreferencesName = playerPreferencesName.Replace( "#", string.Empty );
      secondaryPlayerPreferences.PlayerName = playerPreferencesName;
    }

    // The second player is turned off when its toggle is missing, and also when ForceOnlyOnePlayer
    // was set after the window was shown.
    if (secondaryPlayerIsEnabled == null || ForceOnlyOnePlayer)
    {
      secondaryPlayerPreferences.IsEnabled = false;
    }
    else
    {
      secondaryPlayerPreferences.IsEnabled = secondaryPlayerIsEnabled.GetIsOn();
    }

    if (secondaryPlayerHandicap != null)
    {
      secondaryPlayerPreferences.SetHandicapPercent( secondaryPlayerHandicap.GetSelectedItem() );
    }

    if (mouseAssignedToLeftBoardToggle != null)
    {
      Game.Instance.GameSettings.MouseAssignedToLeftBoard = mouseAssignedToLeftBoardToggle.GetIsOn();
    }

    if (keyboardAssignedToLeftBoardToggle != null)
    {
      Game.Instance.GameSettings.KeyboardAssignedToLeftBoard = keyboardAssignedToLeftBoardToggle.GetIsOn();
    }

    // The local player count follows the IsEnabled value just written to the second entry: 2 when
    // it is on, 1 when it is off.
    Game.Instance.NumberLocalPlayers = (Game.Instance.GameSettings.PlayerPreferencesList[1].IsEnabled ? 2 : 1);

    ZenmevelGUIManager.Instance.HideAllWindows();

    if (windowsVisibleOnLastShow.Count > 0)
    {
      foreach (AbstractZenmevelWindow window in windowsVisibleOnLastShow)
      {
        ZenmevelGUIManager.Instance.ShowWindow( window );
      }
      windowsVisibleOnLastShow.Clear();
    }
    else
    {
      ZenmevelGUIManager.Instance.ShowWindow( MainMenu.Instance );
    }
  }

  /// <summary>
  /// Keeps the mouse and keyboard on opposite boards. Whichever toggle changed, the other toggle is
  /// flipped if it now matches. For example, turning the keyboard toggle on while the mouse toggle
  /// is on turns the mouse toggle off. The toggle passed in is left as it is, and the result is
  /// always true.
  /// </summary>
  private bool CheckNewValueOfDeviceToBoardMappingToggle( ZenmevelToggle ToggleToCheck )
  {
    bool toggleValue = ToggleToCheck.GetIsOn();

    if (!ReferenceEquals( ToggleToCheck, mouseAssignedToLeftBoardToggle ) &&
        mouseAssignedToLeftBoardToggle.GetIsOn() == toggleValue)
    {
      mouseAssignedToLeftBoardToggle.SetIsOn( !toggleValue );
    }

    if (!ReferenceEquals( ToggleToCheck, keyboardAssignedToLeftBoardToggle ) &&
        keyboardAssignedToLeftBoardToggle.GetIsOn() == toggleValue)
    {
      keyboardAssignedToLeftBoardToggle.SetIsOn( !toggleValue );
    }

    return true;
  }

  #endregion
}

/*
 * Builds and runs a single shared window where the player sets up a quick game: sliders for time
 * limit, action difficulty, special block frequency and AI difficulty, a player relationship
 * dropdown, and two multi-select toggle sets for game styles and special block groups.
 * SubclassInit lays the controls out once, and SubclassPreShow fills them from
 * Game.Instance.GameSettings each time the window opens. Choosing a relationship decides whether
 * the AI difficulty row is shown; when that changes, SetAIDependentItems swaps both toggle sets to
 * their AI or non-AI item lists. Play writes every choice back to GameSettings and starts a custom
 * game.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class QuickGameMenu : AbstractZenmevelWindow {
  private ZenmevelButtonToggleSet<GameStyleData> gameStyleButtonToggleSet;
  private ZenmevelButtonToggleSet<SpecialBlockGroupData> specialBlockTypeButtonToggleSet;
  private ZenmevelSingleSelectDropdown<PlayerRelationship> playerRelationshipSelect;
  private ZenmevelHorizontalSlider<int> timeLimitSlider;
  private ZenmevelHorizontalSlider<int> actionDifficultySlider;
  private ZenmevelLabel aiDifficultyLabel;
  private ZenmevelHorizontalSlider<int> aiDifficultySlider;
  private ZenmevelHorizontalSlider<int> specialBlockFrequencySlider;
  /// <summary>
  /// Time limits are in minutes; ProcessClick_Start multiplies the pick by 60, so 3 becomes 180
  /// seconds.
  /// </summary>
  private int[] validTimeLimitsTrial = new int[]{ 1, 2, 3, 4 };
  private int[] validActionDifficulties = new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
  /// <summary>
  /// Frequency values shown by name through Configuration.GetSpecialBlockFrequencyName;
  /// SubclassPreShow falls back to the first entry, 1000, when the saved value is not one of these.
  /// </summary>
  private int[] validFrequencies = new int[]{ 1000, 666, 500, 400, 333, 250, 200, 166, 142, 125, 111, 100 };
  /// <summary>
  /// The private constructor together with the static Instance means every caller shares this one
  /// window.
  /// </summary>
  private QuickGameMenu() { }
  public static QuickGameMenu Instance = new QuickGameMenu();
   
  /// <summary>
  /// Builds two layout columns: the left holds the sliders and relationship dropdown, the right
  /// holds the toggle sets and the Back, Randomize and Play row. It ends with SetFromControls and
  /// CenterWindow once every control exists.
  /// </summary>
  protected override void SubclassInit() {
    GameStyle[] styles = new GameStyle[GameStyleData.SelectableList.Count];
    for(int i = 0; i < GameStyleData.SelectableList.Count; i++) {
      styles[i] = GameStyleData.SelectableList[i].Type;
    }

    ToolbarText = Language.CurrentWebDemo.GetValue("StartLiteGameH");

    BeginRow();
      BeginVerticalGroupWithinRow();
        AddLabel(184, 20, Language.Current.GetValue("EditBoardTimeLimit"));
        timeLimitSlider = this.AddHorizontalSlider<int>(170, 20, 100, validTimeLimitsTrial, null,
			item => {
				// -1 is labelled as endless, 1 uses the singular unit, and any other value the
				// plural, so 1 reads "1 " + TimeMinute and 3 reads "3 " + TimeMinutes.
				if(item == -1) return Language.Current.GetValue("TimeEndless");
				if(item == 1) return item.ToString() + " " + Language.Current.GetValue("TimeMinute");
				return item.ToString() + " " + Language.Current.GetValue("TimeMinutes");
			});
		timeLimitSlider.SetMouseoverDelegate(() => {
			ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("EditBoardTimeLimit_ToolTip_Minutes"));
		});

        AddLabel(184, 20, Language.Current.GetValue("EditBoardActionDifficulty"));
        actionDifficultySlider = this.AddHorizontalSlider<int>(170, 20, 100, validActionDifficulties, null,
			item => {
				return Configuration.GetActionDifficultyString(item);
			});
		actionDifficultySlider.SetMouseoverDelegate(() => {
			ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("EditBoardActionDifficulty_ToolTip"));
		});

        AddLabel(184, 20, Language.Current.GetValue("SpecialBlockFrequency"));
        specialBlockFrequencySlider = this.AddHorizontalSlider<int>(220, 20, 150, validFrequencies, null,
        item => {
          return Configuration.GetSpecialBlockFrequencyName(item);
        });
        specialBlockFrequencySlider.SetMouseoverDelegate(() => {
          ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("SpecialBlockFrequency_ToolTip"));
        });

        PlayerRelationship[] prs = new PlayerRelationship[PlayerRelationshipData.FullList.Count];
        for(int i = 0; i < PlayerRelationshipData.FullList.Count; i++) {
          prs[i] = PlayerRelationshipData.FullList[i].Type;
        }
        AddLabel(184, 20, Language.Current.GetValue("EditBoardPlayerRelationship"));

        // The selection handler hides AI difficulty whenever more than one local player is
        // present. Otherwise it shows AI difficulty only if the chosen relationship is in
        // PlayerRelationshipData.Dictionary with IsVs set. It reads aiDifficultySlider and
        // aiDifficultyLabel, which are assigned further down, so it must not run before they
        // exist.
        playerRelationshipSelect = this.AddSingleSelect<PlayerRelationship>(180, 26, prs,
          NewSelection => {   
            if(Game.Instance.NumberLocalPlayers > 1) {
              aiDifficultySlider.IsVisible = false;
            }
            else if(PlayerRelationshipData.Dictionary.ContainsKey(NewSelection)) {
              PlayerRelationshipData pr = PlayerRelationshipData.Dictionary[NewSelection];
              aiDifficultySlider.IsVisible = pr.IsVs;
            }
            else {
              aiDifficultySlider.IsVisible = false;
            }
            // The label's visibility records the previous AI state, so the toggle lists are
            // rebuilt only when the state actually flips, with memory on to carry the player's
            // current picks across the swap.
            if(aiDifficultyLabel.IsVisible != aiDifficultySlider.IsVisible) {
              aiDifficultyLabel.IsVisible = aiDifficultySlider.IsVisible;
              SetAIDependentItems(true);
            }
          },
          item => {
          return Language.Current.GetValue("PR_" + item.ToString());
        });
        playerRelationshipSelect.SetMouseoverDelegate(() => {
            // The general tooltip is followed by the tooltip of the selected relationship, or by
            // nothing if none is selected.
            ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("EditBoardPlayerRelationship_ToolTip") +
                (playerRelationshipSelect.HasSelectedItem() ? Language.Current.GetValue("PR_" + playerRelationshipSelect.GetSelectedItem().ToString() + "_ToolTip") : string.Empty));
            
        });
        playerRelationshipSelect.SetItemMouseoverDelegate((item) => {
          // While some other dropdown is expanded, item tooltips from this list are suppressed so
          // they do not appear over that dropdown.
          if(ZenmevelGUIManager.Instance.ExpandedDropdown != null && ZenmevelGUIManager.Instance.ExpandedDropdown != playerRelationshipSelect) {
            return;
          }
          ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("PR_" + item.ToString() + "_ToolTip"), true);
        });
        aiDifficultyLabel = AddLabel(184, 20, Language.Current.GetValue("EditBoardAIDifficulty"));
        aiDifficultySlider = this.AddHorizontalSlider<int>(170, 20, 100, validActionDifficulties, null,
          item => {
          return Configuration.GetActionDifficultyString(item);
        });
        aiDifficultySlider.SetMouseoverDelegate(() => {
          ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("EditBoardAIDifficulty_ToolTip"));
        });
      EndVerticalGroupWithinRow();

    EndRow();

    EndLayoutColumnAndStartAnother();

    BeginRow();
      BeginVerticalGroupWithinRow();
         // Shared width for both toggle sets and for working out the spacer in the button row.
         int buttonWidth = 368;// 46 * 8;
        AddLabel(184, 20, Language.Current.GetValue("EditBoardGameStyle"))
            .SetMouseoverDelegate(() => {
            ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("EditBoardGameStyle_ToolTip"));
          });
        // Each game style button shows its image texture when one is loaded, and falls back to the
        // style's name otherwise; multi-select is enabled just below.
        gameStyleButtonToggleSet = this.AddButtonToggleSet<GameStyleData>(buttonWidth, 34, ZenmevelSize.Create(34, 34), null, null, 
          (Item) => { 
              GameImage image = Item.Image;
              if (image != null && image.Texture != null)
              {
                  return ZenmevelGUIManager.Instance.GetNextFreeGUIContent(image.Texture);
              }
              return ZenmevelGUIManager.Instance.GetNextFreeGUIContent(Item.Name);
          });
        gameStyleButtonToggleSet.AlwaysShowScrollbar = false;
        gameStyleButtonToggleSet.AllowMultiSelect = true;
        gameStyleButtonToggleSet.SetItemMouseoverDelegate((item) => {
            ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("GS_" + item.Type.ToString() + "_ToolTip"));
          });
        // Starts with the full list; SetAIDependentItems later replaces it with the AI list when
        // the AI row is visible.
        gameStyleButtonToggleSet.SetItems(GameStyleData.SelectableList);

        AddLabel(184, 20, Language.Current.GetValue("SpecialBlocks"))
            .SetMouseoverDelegate(() => {
            ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("SpecialBlocks_ToolTip"));
          });
        
        specialBlockTypeButtonToggleSet = this.AddButtonToggleSet<SpecialBlockGroupData>(buttonWidth, 174, ZenmevelSize.Create(58, 58), null, null, 
          (Item) => { 
              GameImage image = Item.Image;
              if (image != null && image.Texture != null)
              {
                  return ZenmevelGUIManager.Instance.GetNextFreeGUIContent(image.Texture);
              }
              return ZenmevelGUIManager.Instance.GetNextFreeGUIContent(Item.Name);
          });
        specialBlockTypeButtonToggleSet.AlwaysShowScrollbar = false;
        specialBlockTypeButtonToggleSet.SetItemMouseoverDelegate((item) => {
            ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("SBG_" + item.Type.ToString() + "_ToolTip"));
          });
       EndVerticalGroupWithinRow();   
    EndRow();

    BeginRow();
        // The spacer is 368 - 70 - 150 - 70 = 78 wide, which pushes the three buttons to the right
        // edge of the toggle sets.
        AddLabel(buttonWidth - 70 - 150 - 70, 26, String.Empty);
        AddButton(70, 26, Language.Current.GetValue("Back"),
          () => {
            ZenmevelGUIManager.Instance.HideAllWindows();
            ZenmevelGUIManager.Instance.ShowWindow(MainMenu.Instance);
          });
        AddButton(150, 26, Language.Current.GetValue("CustomGameRandomize"), 
          () => {
            // Randomize covers every control except the player relationship dropdown, so the AI
            // row's visibility is unchanged.
            gameStyleButtonToggleSet.RandomizeSelection();
            timeLimitSlider.SetSelectedItemToRandom();
            actionDifficultySlider.SetSelectedItemToRandom();
            aiDifficultySlider.SetSelectedItemToRandom();
            specialBlockFrequencySlider.SetSelectedItemToRandom();
            specialBlockTypeButtonToggleSet.RandomizeSelection();
          });
        AddButton(70, 26, Language.Current.GetValue("Play"),
            ProcessClick_Start);
    EndRow();

    SetFromControls();
    CenterWindow();
}

  /// <summary>
  /// Restores the last saved choices each time the window is shown. The relationship list depends
  /// on the local player count, and a saved relationship that is not in that list falls back to
  /// Normal. FireSelectionChangedEvent runs the handler even if the selection did not change, so AI
  /// visibility always matches the current player count.
  /// </summary>
  protected override void SubclassPreShow() {
    timeLimitSlider.SetSelectedItem(Game.Instance.GameSettings.LastSelectedTimeLimit);
    actionDifficultySlider.SetSelectedItem(Game.Instance.GameSettings.LastSelectedActionDifficulty);
    aiDifficultySlider.SetSelectedItem(Game.Instance.GameSettings.LastSelectedAIDifficulty);
    
    if(Game.Instance.NumberLocalPlayers > 1) {
      playerRelationshipSelect.SetItems(PlayerRelationshipData.TwoPlayerTypes);
    } else {
      playerRelationshipSelect.SetItems(PlayerRelationshipData.OnePlayerTypes);
    }
    playerRelationshipSelect.SetSelectedItem(Game.Instance.GameSettings.LastSelectedPlayerRelationship);
    if(!playerRelationshipSelect.HasSelectedItem()) {
      playerRelationshipSelect.SetSelectedItem(PlayerRelationship.Normal);
    }
    playerRelationshipSelect.FireSelectionChangedEvent();

    // Selects the first frequency, then replaces it with the saved value if that value is in the
    // list; saved 333 selects 333, while saved 300 leaves 1000.
    specialBlockFrequencySlider.SetSelectedItem(validFrequencies[0]);
    foreach(int i in validFrequencies) {
      if(i == Game.Instance.GameSettings.LastSelectedSpecialBlockFrequency) {
        specialBlockFrequencySlider.SetSelectedItem(i);
        break;
      }
    }

    // Runs without memory, so both toggle sets reload from saved settings rather than from their
    // previous on-screen state.
    SetAIDependentItems(false);
  }

  /// <summary>
  /// Picks the AI or non-AI item lists from aiDifficultyLabel.IsVisible. With UseMemory, the
  /// selection states are memorized before SetItems and recalled after it. Without UseMemory, the
  /// selections are cleared and rebuilt from GameSettings.
  /// </summary>
  public void SetAIDependentItems(bool UseMemory) {
    if(UseMemory) {
      gameStyleButtonToggleSet.MemorizeSelectionStates();
      specialBlockTypeButtonToggleSet.MemorizeSelectionStates();
    }
    gameStyleButtonToggleSet.SetItems(aiDifficultyLabel.IsVisible ? GameStyleData.SelectableAIList : GameStyleData.SelectableList);
    specialBlockTypeButtonToggleSet.SetItems(aiDifficultyLabel.IsVisible ? SpecialBlockGroupData.ListNonPuzzleAI : SpecialBlockGroupData.ListNonPuzzle);
    if(UseMemory) {
      gameStyleButtonToggleSet.RecallSelectionStates();
      specialBlockTypeButtonToggleSet.RecallSelectionStates();
    } else {
      gameStyleButtonToggleSet.ClearSelection();
      // Saved types that have no entry in the data dictionary are skipped instead of being added.
      foreach(GameStyle gs in Game.Instance.GameSettings.LastSelectedGameStyles) {
        if(GameStyleData.Dictionary.ContainsKey(gs)) gameStyleButtonToggleSet.AddSelectedItem(GameStyleData.Dictionary[gs]);
      }

      foreach(SpecialBlockGroup sbg in Game.Instance.GameSettings.LastIncludedSpecialBlocks) {
        if(SpecialBlockGroupData.Dictionary.ContainsKey(sbg)) specialBlockTypeButtonToggleSet.AddSelectedItem(SpecialBlockGroupData.Dictionary[sbg]);
      }
    }
  }

  /// <summary>
  /// Clears each saved list before refilling it, so the saved lists hold exactly the current
  /// selections. Frequency is saved only when its slider has a selection. The theme comes from
  /// Random.Next(0, Count), whose upper bound is exclusive, so any index from 0 to Count - 1 can be
  /// chosen.
  /// </summary>
  private void ProcessClick_Start() {
    Game.Instance.GameSettings.LastSelectedGameStyles.Clear();
    IEnumerable<GameStyleData> styles = gameStyleButtonToggleSet.GetSelectedItems();
    foreach(GameStyleData datum in styles) {
      Game.Instance.GameSettings.LastSelectedGameStyles.Add(datum.Type);
    }

    Game.Instance.GameSettings.LastSelectedTimeLimit = timeLimitSlider.GetSelectedItem();
    Game.Instance.GameSettings.LastSelectedActionDifficulty = actionDifficultySlider.GetSelectedItem();
    Game.Instance.GameSettings.LastSelectedAIDifficulty = aiDifficultySlider.GetSelectedItem();
    Game.Instance.GameSettings.LastSelectedPlayerRelationship = playerRelationshipSelect.GetSelectedItem();
    if(specialBlockFrequencySlider.HasSelection()) {
      Game.Instance.GameSettings.LastSelectedSpecialBlockFrequency = specialBlockFrequencySlider.GetSelectedItem();
    }

    Game.Instance.GameSettings.LastIncludedSpecialBlocks.Clear();
    IEnumerable<SpecialBlockGroupData> data = specialBlockTypeButtonToggleSet.GetSelectedItems();
    foreach (SpecialBlockGroupData sbgd in data)
    {
        Game.Instance.GameSettings.LastIncludedSpecialBlocks.Add(sbgd.Type);
    }
    int timeLimitSeconds = timeLimitSlider.GetSelectedItem();
    // -1 passes through unchanged; any other value is converted from minutes to seconds, so 4
    // becomes 240.
    if(timeLimitSeconds == -1) {
      timeLimitSeconds = -1;
    } else {
      timeLimitSeconds *= 60;
    }
    Startup.StartCustomGame(timeLimitSeconds, GameTheme.ThemeList[Configuration.PermanentRandom.Next(0, GameTheme.ThemeList.Count)]);
  }
  private readonly List<GameTheme> themePickList = new List<GameTheme>();
}

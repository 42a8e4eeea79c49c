/*
 * Runs a single shared settings window for gameplay toggles, sound volume, keyboard speed, minimum
 * mouse drag distance, and fullscreen resolution and refresh rate. SubclassPreShow loads the
 * controls from Game.Instance.GameSettings unless told once to skip. Volume changes are applied
 * straight away with a sample sound, so Cancel puts back the volume that was in effect when the
 * window opened. Save writes every control back and applies the screen resolution. Both buttons
 * return to the windows recorded by ShowAndReturnToCurrentWindowWhenDone, or to MainMenu when none
 * were recorded.
 */
using System.Collections.Generic;

using KeyCode = UnityEngine.KeyCode;
using Rect = UnityEngine.Rect;
using SystemLanguage = UnityEngine.SystemLanguage;

public class SettingsMenu : AbstractZenmevelWindow {
  private ZenmevelToggle allowDragAcrossAnyColorsToggle;
  private ZenmevelToggle defaultToHintsModeToggle;
  private ZenmevelToggle disableAutoMarkToggle;
  private ZenmevelToggle smartDragModeToggle;
  private ZenmevelSingleSelectDropdown<ScreenResolutionData> fullscreenResolutionDropdown;
  /// <summary>
  /// Latest dropdown pick; it stays null when no list entry matches the saved width and height, and
  /// in that case Save leaves the resolution untouched.
  /// </summary>
  private ScreenResolutionData currentlySelectedFullscreenResolutionData;
  private ZenmevelHorizontalSlider<int> fullscreenRefreshSlider;
  private ZenmevelHorizontalSlider<int> keyboardSpeedSlider;
  private ZenmevelHorizontalSlider<int> soundVolumeSlider;
  /// <summary>
  /// Tracks the live slider value, while startingSoundVolume keeps the value from when the window
  /// opened so Cancel can restore it.
  /// </summary>
  private int currentlySelectedSoundVolume;
  private int startingSoundVolume;
  private ZenmevelHorizontalSlider<int> minMouseDragDistSlider;
  /// <summary>
  /// Windows that were visible when the window was opened through
  /// ShowAndReturnToCurrentWindowWhenDone; when empty, Back and Save go to MainMenu.
  /// </summary>
  private readonly List<AbstractZenmevelWindow> windowsVisibleOnLastShow = new List<AbstractZenmevelWindow>();

  private SettingsMenu() { }
  public static SettingsMenu Instance = new SettingsMenu();
  #region SubclassInit
  protected override void SubclassInit() {
    ToolbarText = Language.Current.GetValue("Settings");

    BeginRow();
    BeginVerticalGroupWithinRow();

    allowDragAcrossAnyColorsToggle = AddToggle(300, 20, Language.Current.GetValue("Settings_chkAllowDragAcrossAnyColors"), null);
    allowDragAcrossAnyColorsToggle.SetMouseoverDelegate(() => { ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("Settings_chkAllowDragAcrossAnyColors_ToolTip")); });

	defaultToHintsModeToggle = AddToggle(300, 20, Language.Current.GetValue("Settings_chkDefaultToHintsMode"), null);
    defaultToHintsModeToggle.SetMouseoverDelegate(() => { ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("Settings_chkDefaultToHintsMode_ToolTip")); });

	disableAutoMarkToggle = AddToggle(300, 20, Language.Current.GetValue("Settings_chkDisableAutoMark"), null);
    disableAutoMarkToggle.SetMouseoverDelegate(() => { ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("Settings_chkDisableAutoMark_ToolTip")); });

	smartDragModeToggle = AddToggle(300, 20, Language.Current.GetValue("Settings_smartDragModeToggle"), null);
    smartDragModeToggle.SetMouseoverDelegate(() => { ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("Settings_smartDragModeToggle_ToolTip")); });

	// Each index equals its value, giving every whole volume from 0 to 100.
	int[] validSoundVolumes = new int[101];//0-100 inclusive
	for(int i = 0; i < validSoundVolumes.Length; i++) {
		validSoundVolumes[i] = i;
	}
	AddLabel(150, 26, Language.Current.GetValue("Settings_numSoundVolume"));
    soundVolumeSlider = this.AddHorizontalSlider<int>(150, 20, 50, validSoundVolumes, 
		(NewSelection => {
			currentlySelectedSoundVolume = NewSelection;
			if(!isLoading) {
				Game.Instance.GameSettings.SoundVolume = currentlySelectedSoundVolume;
				Game.Instance.PlaySound("FlipperBig");
			}
		}), 
		null);
	int[] validKeyboardSpeed = new int[61];//0-60 inclusive
	for(int i = 0; i < validKeyboardSpeed.Length; i++) {
		validKeyboardSpeed[i] = i;
	}
	AddLabel(150, 26, Language.Current.GetValue("Settings_numKeyboardSpeed"));
	keyboardSpeedSlider = this.AddHorizontalSlider<int>(150, 20, 50, validKeyboardSpeed, null, null);
    keyboardSpeedSlider.SetMouseoverDelegate(() => { ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("Settings_numKeyboardSpeed_ToolTip")); });

	int[] validMinMouseDragDists = new int[13];//0-12 inclusive
	for(int i = 0; i < validMinMouseDragDists.Length; i++) {
		validMinMouseDragDists[i] = i;
	}
	AddLabel(150, 26, Language.Current.GetValue("Settings_numMinMouseDragDist"));
	minMouseDragDistSlider = this.AddHorizontalSlider<int>(150, 20, 50, validMinMouseDragDists, null, null);
    minMouseDragDistSlider.SetMouseoverDelegate(() => { ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("Settings_numMinMouseDragDist_ToolTip")); });

    EndVerticalGroupWithinRow();//first column

    BeginVerticalGroupWithinRow();
    
		AddLabel(300, 26, Language.Current.GetValue("Settings_ResolutionH"), FontType.BlackSmall);
		AddLabel(300, 26, Language.Current.GetValue("Settings_FullscreenResolution"));
		// Created with no items; SubclassPreShow fills it from ScreenResolutionData.List each time
		// the window is shown.
		fullscreenResolutionDropdown = this.AddSingleSelect<ScreenResolutionData>(270, 26, null, (NewSelection => {
				currentlySelectedFullscreenResolutionData = NewSelection;
			}), (Item => {
			  return Item.Name;
			}));
		AddLabel(300, 26, Language.Current.GetValue("Settings_FullscreenRefresh"));
		// Refresh choices run from 0 to 299 in steps of one.
		int[] validFullscreenRefreshes = new int[300];//0-299 inclusive
		for(int i = 0; i < validFullscreenRefreshes.Length; i++) {
			validFullscreenRefreshes[i] = i;
		}
		fullscreenRefreshSlider = this.AddHorizontalSlider<int>(300, 20, 50, validFullscreenRefreshes, null, null);
    fullscreenRefreshSlider.SetMouseoverDelegate(() => { ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("Settings_FullscreenRefresh_Tooltip")); });

    EndVerticalGroupWithinRow();//second column

    EndRow();

    AddLabel(100, 10, string.Empty);

    AddButton(300, 26, Language.Current.GetValue("KeyBindings"), () => { 
      ZenmevelGUIManager.Instance.HideAllWindows();
      ZenmevelGUIManager.Instance.ShowWindow(Settings_KeyBindings.Instance);
    });

    EndVerticalGroupWithinRow();

    EndRow();


    AddLabel(100, 20, string.Empty);

    BeginRow();
    AddButton(100, 26, Language.Current.GetValue("Cancel"), ProcessClick_Back);
    AddButton(100, 26, Language.Current.GetValue("Save"), ProcessClick_Save);
    EndRow();

    SetFromControls();
    CenterWindow();
  }
  #endregion SubclassInit
  #region SubclassPreShow
  /// <summary>
  /// True only during the body of SubclassPreShow, where it silences the volume handler.
  /// </summary>
  bool isLoading = false;
  /// <summary>
  /// One call with DoNotReinitializeOnNextPreShow set keeps the controls as they are and clears the
  /// flag, so only that one show is skipped. Otherwise every control is reloaded, and the
  /// resolution is matched by width and height, taking the first match.
  /// </summary>
  protected override void SubclassPreShow() {
    if(DoNotReinitializeOnNextPreShow) {
      DoNotReinitializeOnNextPreShow = false;
      return;
    }
	isLoading = true;
    allowDragAcrossAnyColorsToggle.SetIsOn(Game.Instance.GameSettings.AllowDragAcrossAnyColors);
	defaultToHintsModeToggle.SetIsOn(Game.Instance.GameSettings.DefaultToHintsMode);
	disableAutoMarkToggle.SetIsOn(Game.Instance.GameSettings.DisableAutoMarking);
	smartDragModeToggle.SetIsOn(Game.Instance.GameSettings.SmartDragMode);
    currentlySelectedFullscreenResolutionData = null;
    foreach(ScreenResolutionData srd in ScreenResolutionData.List) {
      if(Game.Instance.GameSettings.FullscreenWidth == srd.Width &&
         Game.Instance.GameSettings.FullscreenHeight == srd.Height) {
        currentlySelectedFullscreenResolutionData = srd;
        break;
      }
    }
    fullscreenResolutionDropdown.SetItems(ScreenResolutionData.List);
    fullscreenResolutionDropdown.SetSelectedItem(currentlySelectedFullscreenResolutionData);
    fullscreenRefreshSlider.SetSelectedItem(Game.Instance.GameSettings.FullscreenPreferredRefreshRate);
    currentlySelectedSoundVolume = Game.Instance.GameSettings.SoundVolume;
    // Baseline that Cancel writes back, because slider moves have already been applied to
    // GameSettings.
    startingSoundVolume = Game.Instance.GameSettings.SoundVolume;
    soundVolumeSlider.SetSelectedItem(currentlySelectedSoundVolume);
    keyboardSpeedSlider.SetSelectedItem(Game.Instance.GameSettings.KeyboardSpeed);
	minMouseDragDistSlider.SetSelectedItem(Game.Instance.GameSettings.MinMouseDragDistDisp);
	isLoading = false;
    CenterWindow();
  }
  #endregion SubclassPreShow
  /// <summary>
  /// Set by callers that want the next show to keep the current control values, for example when
  /// returning from another window.
  /// </summary>
  public bool DoNotReinitializeOnNextPreShow;
  #region ShowAndReturnToCurrentWindowWhenDone
  /// <summary>
  /// Records every other visible window, then hides them all and shows this one, so that Back or
  /// Save can show the recorded windows again.
  /// </summary>
  public void ShowAndReturnToCurrentWindowWhenDone() {
    windowsVisibleOnLastShow.Clear();
    foreach(AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows) {
      if(window.IsVisible && window != this) windowsVisibleOnLastShow.Add(window);
    }
    ZenmevelGUIManager.Instance.HideAllWindows();
    ZenmevelGUIManager.Instance.ShowWindow(this);
  }
  #endregion ShowAndReturnToCurrentWindowWhenDone
  #region ProcessClick_Back
  /// <summary>
  /// Only the volume needs undoing, since it is the one setting applied live; every other control
  /// is left unsaved. The recorded windows are shown again and the list is cleared so a later plain
  /// open goes to MainMenu.
  /// </summary>
  private void ProcessClick_Back() {
    Game.Instance.GameSettings.SoundVolume = startingSoundVolume;
    ZenmevelGUIManager.Instance.HideAllWindows();
    if(windowsVisibleOnLastShow.Count > 0) {
      foreach(AbstractZenmevelWindow window in windowsVisibleOnLastShow) {
        ZenmevelGUIManager.Instance.ShowWindow(window);
      }
      windowsVisibleOnLastShow.Clear();
    } else {
      ZenmevelGUIManager.Instance.ShowWindow(MainMenu.Instance);
    }
  }
  #endregion ProcessClick_Back
  #region ProcessClick_Save
  private void ProcessClick_Save() {
    // Width and height are written only when a resolution is selected; the refresh rate and the
    // other values are always written.
    if(currentlySelectedFullscreenResolutionData != null) {
      Game.Instance.GameSettings.FullscreenWidth = currentlySelectedFullscreenResolutionData.Width;
      Game.Instance.GameSettings.FullscreenHeight = currentlySelectedFullscreenResolutionData.Height;
    }
    Game.Instance.GameSettings.FullscreenPreferredRefreshRate = fullscreenRefreshSlider.GetSelectedItem();
    Game.Instance.GameSettings.AllowDragAcrossAnyColors = allowDragAcrossAnyColorsToggle.GetIsOn();
	Game.Instance.GameSettings.DefaultToHintsMode = defaultToHintsModeToggle.GetIsOn();
	Game.Instance.GameSettings.DisableAutoMarking = disableAutoMarkToggle.GetIsOn();
	Game.Instance.GameSettings.SmartDragMode = smartDragModeToggle.GetIsOn();
    Game.Instance.GameSettings.SoundVolume = currentlySelectedSoundVolume;
    Game.Instance.GameSettings.KeyboardSpeed = keyboardSpeedSlider.GetSelectedItem();
	Game.Instance.GameSettings.MinMouseDragDistDisp = minMouseDragDistSlider.GetSelectedItem();
    // Applies the saved resolution while keeping the current fullscreen state reported by
    // UnityEngine.Screen.fullScreen.
    Startup.SetScreenResolution(UnityEngine.Screen.fullScreen);
    ZenmevelGUIManager.Instance.HideAllWindows();
    if(windowsVisibleOnLastShow.Count > 0) {
      foreach(AbstractZenmevelWindow window in windowsVisibleOnLastShow) {
        ZenmevelGUIManager.Instance.ShowWindow(window);
      }
      windowsVisibleOnLastShow.Clear();
    } else {
      ZenmevelGUIManager.Instance.ShowWindow(MainMenu.Instance);
    }
  }
  #endregion ProcessClick_Save
}

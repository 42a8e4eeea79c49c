/*
 * Drives the menus by clicking their controls and pressing keys: settings and the volume slider,
 * key bindings and resetting them, the players menu, in-game help, full screen, the full-game
 * offer, quit, a text prompt and notices. Tests that change saved settings set them back at the
 * end, because every test shares the one game and its settings. Effects outside the game's own
 * screen, such as sounds, the screen mode, opening a link and quitting, are checked in the text
 * the game prints.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Opens the settings window from the main menu and fails straight away if the window did not
    /// appear.
    /// </summary>
    private static void OpenSettings()
    {
        Driver.ToMainMenu();
        Driver.Click("Settings");
        Assert.True(SettingsMenu.Instance.IsVisible);
    }

    [Fact]
    public void SettingsSaveTheVolumeAndAToggle()
    {
        OpenSettings();
        bool dragAcross = Game.Instance.GameSettings.AllowDragAcrossAnyColors;
        // Lets earlier sounds end first, so the slider's sound is not refused by a full sound
        // pool.
        System.Threading.Thread.Sleep(600);
        Driver.Player.Frames(20);
        // Clicking the volume slider at this point sets half volume: the game plays a sound at
        // 0.50, and Save stores the value as 50.
        string sounds = Driver.Printed(() => Driver.Player.Click(255, 354));
        Assert.Contains("Sound: FlipperBig volume 0.50", sounds);
        Driver.Click("Drag across every color");

        // Saving prints the screen mode it applies and then returns to the main menu.
        string printed = Driver.Printed(() => Driver.Click("Save"));

        Assert.Equal(50, Game.Instance.GameSettings.SoundVolume);
        Assert.Equal(!dragAcross, Game.Instance.GameSettings.AllowDragAcrossAnyColors);
        Assert.Contains("Screen: 1024x768 windowed", printed);
        Assert.True(MainMenu.Instance.IsVisible);
        // Toggles the option back and saves again, so later tests see the setting as it was.
        OpenSettings();
        Driver.Click("Drag across every color");
        Driver.Click("Save");
    }

    [Fact]
    public void CancelInSettingsRestoresTheVolumeHeardWhileMovingTheSlider()
    {
        OpenSettings();
        int volume = Game.Instance.GameSettings.SoundVolume;
        // A click further left on the same slider sets the volume to 10 immediately, before
        // anything is saved.
        Driver.Player.Click(215, 354);
        Assert.Equal(10, Game.Instance.GameSettings.SoundVolume);

        // Cancel puts back the volume the window had when it opened.
        Driver.Click("Cancel");

        Assert.Equal(volume, Game.Instance.GameSettings.SoundVolume);
        Assert.True(MainMenu.Instance.IsVisible);
    }

    [Fact]
    public void AReboundKeyWorksInTheNextGame()
    {
        OpenSettings();
        Driver.Click("Keys");
        Assert.True(Settings_KeyBindings.Instance.IsVisible);
        // Clicks the button showing G, the default key for the secondary block emit, and then
        // picks Return for it.
        Driver.Click("G");
        Driver.Click("Return");
        // The first Save closes the key window and the second saves the settings.
        Driver.Click("Save");
        Driver.Click("Save");
        Assert.Equal(KeyCode.Return, Game.Instance.GameSettings.Bindings.Bindings[KeyBind.SecondaryBlockEmit].KeyboardKey);

        GameBoard board = Driver.StartQuickGame();
        Driver.Player.Key("UpArrow");
        while (Game.Instance.GetBlockAtRowCol(board, board.Height - 1, InputHandling.Instance.SecondaryCursorColumn).BlockColor.MatchesAll)
            Driver.Player.Key("RightArrow");
        // G no longer emits a block, so the move count stays at 0, while Return now emits one.
        Driver.Player.Key("G");
        Assert.Equal(0, board.NumberOfMoves);
        Driver.Player.Key("Return");
        Driver.Player.Frames(2);
        Assert.Equal(1, board.NumberOfMoves);

        // Makes G the only key for this action again, so later tests start from the default
        // binding.
        Game.Instance.GameSettings.Bindings.ReassignBinding(KeyBind.SecondaryBlockEmit, KeyCode.G, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None);
    }

    [Fact]
    public void ResettingTheKeysToDefaultsAsksFirst()
    {
        OpenSettings();
        Driver.Click("Keys");
        // Keeps the current bindings object so the test can check by reference whether it gets
        // replaced.
        InputBindings before = Game.Instance.GameSettings.Bindings;
        Driver.Click("G");
        Driver.Click("Return");
        Driver.Click("Back to the first keys");
        Assert.True(ConfirmPopup.Instance.IsVisible);
        Assert.Contains("Put every key back", Driver.Screen());
        Driver.Click("Cancel");
        // Cancel in the confirmation keeps the very same bindings object, including the change
        // from G to Return.
        Assert.Same(before, Game.Instance.GameSettings.Bindings);

        Driver.Click("Back to the first keys");
        Driver.Click("OK");

        // OK replaces the bindings with a new object whose secondary emit key is G again, and Save
        // keeps it.
        Assert.NotSame(before, Game.Instance.GameSettings.Bindings);
        Assert.Equal(KeyCode.G, Game.Instance.GameSettings.Bindings.Bindings[KeyBind.SecondaryBlockEmit].KeyboardKey);
        Driver.Click("Save");
        Assert.Equal(KeyCode.G, Game.Instance.GameSettings.Bindings.Bindings[KeyBind.SecondaryBlockEmit].KeyboardKey);
    }

    [Fact]
    public void ThePlayersMenuRenamesWithoutSeparatorsAndAddsTheSecondPlayer()
    {
        Driver.ToMainMenu();
        Driver.Click("1 Player");
        // Clicks the control whose text contains "Player " and then clears up to 20 characters
        // from it.
        Driver.Click("Player ");
        for (int i = 0; i < 20; i++)
            Driver.Player.Key("Backspace");
        // a name holds twenty characters
        Driver.Player.Type("Ann|Lee,Jo0123456789xyz");
        Driver.Click("Second player joins");
        Driver.Click("Save");

        // Of the 23 characters typed, only "Ann|Lee,Jo0123456789" fits in the twenty, and dropping
        // the bar and the comma leaves this 18-character name.
        Assert.Equal("AnnLeeJo0123456789", Game.Instance.GameSettings.PlayerPreferencesList[0].PlayerName);
        // Turning the second player on gives two local players and relabels the menu button; the
        // second round turns the option off and brings back the one-player label.
        Assert.Equal(2, Game.Instance.NumberLocalPlayers);
        Assert.Contains("2 Players Local", Driver.Screen());

        Driver.Click("2 Players Local");
        Driver.Click("Second player joins");
        Driver.Click("Save");
        Assert.Equal(1, Game.Instance.NumberLocalPlayers);
        Assert.Contains("1 Player", Driver.Screen());
    }

    /// <summary>
    /// Returns the top y of the first screen line whose text ends with Text or continues with a
    /// bracketed icon after it; a screen line reads kind, "x,y", size and then text. If no line
    /// matches, line is null and the parse throws.
    /// </summary>
    private static int Top(string Text)
    {
        string line = Driver.Player.Screen().Find(item => item.EndsWith(" " + Text) || item.Contains(" " + Text + " ["));
        return int.Parse(line.Split(' ')[1].Split(',')[1]);
    }

    [Fact]
    public void InGameHelpPausesTheGameAndCloseResumesIt()
    {
        Driver.StartQuickGame();
        Driver.Click("Help");
        Assert.Equal(RunStatus.Paused, Game.Instance.RunStatus);
        Assert.True(InGameHelpPopup.Instance.IsVisible);
        // a game of no styles: the plain rules line stands between the styles header and the colours
        Assert.True(Top("Game styles") < Top("Plain rules") && Top("Plain rules") < Top("Colors"), Driver.Screen());

        Driver.Click("Close");

        Assert.Equal(RunStatus.Running, Game.Instance.RunStatus);
        Assert.False(InGameHelpPopup.Instance.IsVisible);
    }

    [Fact]
    public void TheFullScreenButtonSwitchesTheScreen()
    {
        Driver.ToMainMenu();
        bool fullScreen = Screen.fullScreen;
        // The full screen control's text contains this bracketed icon name, and Click matches it
        // by substring.
        Driver.Click("[FullScreen");
        Assert.Equal(!fullScreen, Screen.fullScreen);
        Driver.Click("[FullScreen");
        Assert.Equal(fullScreen, Screen.fullScreen);
    }

    [Fact]
    public void IWantMoreOffersTheFullGameThenReturnsToTheMenu()
    {
        Driver.ToMainMenu();
        Driver.Click("I want more");
        Assert.True(IWantMorePopup.Instance.IsVisible);
        Assert.Contains("[IWantMore]", Driver.Screen());

        string printed = Driver.Printed(() => Driver.Click("Get the full game"));
        Assert.Contains("OpenURL: " + Startup.VendorURL, printed);

        // Opening the link may already have closed the offer, so Maybe later is clicked only when
        // the main menu has not come back.
        if (!MainMenu.Instance.IsVisible)
            Driver.Click("Maybe later");
        Assert.True(MainMenu.Instance.IsVisible);
    }

    [Fact]
    public void QuitAsksFirstThenEndsTheProgram()
    {
        Driver.ToMainMenu();
        Driver.Click("Quit");
        Assert.Contains("Do you really want to leave the game?", Driver.Screen());
        Driver.Click("Cancel");
        // Cancel leaves the program running and the main menu showing.
        Assert.False(Driver.Player.HasQuit);
        Assert.True(MainMenu.Instance.IsVisible);

        Driver.Click("Quit");
        string printed = Driver.Printed(() => Driver.Click("OK"));

        Assert.Contains("Quit", printed);
        Assert.True(Driver.Player.HasQuit);
    }

    [Fact]
    public void ATextPromptStaysOpenWhileItsCheckRefusesTheText()
    {
        Driver.ToMainMenu();
        string accepted = null;
        // The check stores every text it is given and accepts only one longer than three
        // characters; the field starts as "x".
        TextboxInputPopup.Instance.Show("Name the level", "x", text => (accepted = text).Length > 3, null);
        Driver.Player.Frames(2);
        Driver.Click("OK");
        // "x" alone is refused, so the prompt stays open.
        Assert.True(TextboxInputPopup.Instance.IsVisible);

        Driver.Player.Type("yzw");
        Driver.Click("OK");

        // Typing adds to the "x", and "xyzw", four characters long, passes the check.
        Assert.Equal("xyzw", accepted);
        Assert.False(TextboxInputPopup.Instance.IsVisible);
    }

    [Fact]
    public void NoticesAndMessagesAreShown()
    {
        Driver.ToMainMenu();
        // Even with an empty title the popup still carries the "Notice" heading.
        GameDisplay.Instance.ShowExternalPopup(string.Empty, "The harbour is closed today.");
        Driver.Player.Frames(2);
        Assert.Contains("Notice", Driver.Screen());
        Assert.Contains("The harbour is closed today.", Driver.Screen());
        Driver.Click("OK");
        Assert.False(Popup.Instance.IsVisible);

        // A message added through the GUI manager appears on the screen within a couple of frames.
        ZenmevelGUIManager.Instance.AddMessage("Tide is coming in");
        Driver.Player.Frames(2);
        Assert.Contains("Tide is coming in", Driver.Screen());
    }
}

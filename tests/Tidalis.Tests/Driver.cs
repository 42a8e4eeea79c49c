using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using GamePlayer = UnityPlayer.Player;

/// <summary>
/// Drives the one running game through the player, as the command scripts do
/// </summary>
public static class Driver
{
    /// <summary>
    /// Static, so the title screen is skipped only once per run: on the first use of Player it
    /// waits 60 frames, presses Space, then waits 10 frames.
    /// </summary>
    private static bool pastTitle;

    public static GamePlayer Player
    {
        get
        {
            GamePlayer player = GamePlayer.Running;
            if (!pastTitle)
            {
                pastTitle = true;
                player.Frames(60);
                player.Key("Space");
                player.Frames(10);
            }
            return player;
        }
    }

    /// <summary>
    /// Back to the main menu through the game's own buttons and keys
    /// </summary>
    public static void ToMainMenu()
    {
        // Takes at most eight steps, each closing one layer by a button or by Escape. If the menu
        // still isn't visible, the assert reports the run status, the visible windows and the
        // screen.
        for (int i = 0; i < 8 && !MainMenu.Instance.IsVisible; i++)
        {
            // A briefing is left by starting its level, and a later pass then backs out of the
            // game.
            if (BeforeLevelPopup.Instance.IsVisible)
                Click("START");
            else if (Screen().Contains(" Close"))
                Click("Close");
            else if (Screen().Contains(" Cancel"))
                Click("Cancel");
            else if (Screen().Contains(" Back"))
                Click("Back");
            else
            {
                Player.Key("Escape");
                Player.Frames(2);
            }
        }
        Assert.True(MainMenu.Instance.IsVisible, Game.Instance.RunStatus + " " + string.Join(",", ZenmevelGUIManager.Instance.AllWindows.FindAll(w => w.IsVisible).ConvertAll(w => w.GetType().Name)) + "\n" + Screen());
    }

    /// <summary>
    /// Starts a quick game from the main menu with the quick game menu's first choices: one board, four minutes
    /// </summary>
    public static GameBoard StartQuickGame()
    {
        ToMainMenu();
        GameSettings settings = Game.Instance.GameSettings;
        settings.LastSelectedPlayerRelationship = PlayerRelationship.Normal;
        settings.LastSelectedActionDifficulty = 1;
        settings.LastSelectedTimeLimit = 4;
        settings.LastSelectedGameStyles.Clear();
        Click("Quick Game");
        Click("Play");
        Player.Frames(30);
        return Game.Instance.CurrentGameBoard;
    }

    /// <summary>
    /// Starts a board made from these level-file lines (version 3), as a quick game
    /// </summary>
    public static GameBoard StartBoard(params string[] Lines)
    {
        ToMainMenu();
        List<string> lines = new List<string>(Lines);
        lines.Insert(0, "Version:3");
        GameBoard board = GameBoard.LoadFromLines(0, string.Empty, lines.ToArray(), true);
        board.IsQuickGame = true;
        Game.Instance.StartBoards(new List<GameBoard> { board }, GameTheme.InGameThemeList[0]);
        Player.Frames(2);
        return board;
    }

    /// <summary>
    /// The middle of a board cell on the screen
    /// </summary>
    public static void ClickCell(GameBoard Board, int Row, int Column)
    {
        // Cells are 47 pixels apart and 23 is the offset to a cell's middle. For example, row 6,
        // column 0 lands at LocationX + 23, LocationY + 305.
        Player.Click(Board.LocationX + Column * 47 + 23, Board.LocationY + Row * 47 + 23);
    }

    public static string Screen()
    {
        return string.Join("\n", Player.Screen());
    }

    /// <summary>
    /// Clicks the middle of the first button, toggle or field that reads this, or else whose text contains it
    /// </summary>
    public static void Click(string Text)
    {
        // Screen lines read "kind x,y WxH text". Lines ending in the text are tried first, then
        // every line again for a contains match.
        List<string> lines = Player.Screen().FindAll(line => line.EndsWith(" " + Text));
        lines.AddRange(Player.Screen());
        foreach (string line in lines)
        {
            // The split is limited to four parts so that text containing spaces stays whole. For
            // example, "button 100,200 80x30 Save" is clicked at (140, 215).
            string[] parts = line.Split(' ', 4);
            if (parts.Length < 4 || parts[0] == "label" || parts[0] == "window" || !parts[3].Contains(Text.Trim()))
                continue;
            string[] xy = parts[1].Split(',');
            string[] size = parts[2].Split('x');
            Player.Click(int.Parse(xy[0]) + int.Parse(size[0]) / 2, int.Parse(xy[1]) + int.Parse(size[1]) / 2);
            Player.Frames(2);
            return;
        }
        throw new Exception("No control reads '" + Text + "' on the screen:\n" + Screen());
    }

    // what the game prints while the action runs: sounds, URLs, the screen and the end
    public static string Printed(Action Action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Action();
        }
        finally
        {
            // Restored in finally so that an action which throws does not leave the console
            // captured.
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starting quick games, and switching the screen between window and full screen
/// </summary>
public static class Startup
{
    public const int WINDOWED_WIDTH = 1024;
    public const int WINDOWED_HEIGHT = 768;

    public static string VendorURL = "https://tidalis.example/buy";

    public static void SetScreenResolution(bool FullScreen)
    {
        GameSettings settings = Game.Instance.GameSettings;
        if (FullScreen)
            Screen.SetResolution(settings.FullscreenWidth, settings.FullscreenHeight, true, settings.FullscreenPreferredRefreshRate);
        else
            Screen.SetResolution(WINDOWED_WIDTH, WINDOWED_HEIGHT, false, 0);
    }

    /// <summary>
    /// A quick game with the choices last made in the quick game menu: one board, or two when a second player or a
    /// versus opponent plays
    /// </summary>
    public static void StartCustomGame(int TimeLimitSeconds, GameTheme Theme)
    {
        GameSettings settings = Game.Instance.GameSettings;
        // Two boards when more than one local player plays or the chosen relationship is versus,
        // otherwise one. The relationship must be in PlayerRelationshipData.Dictionary.
        int boardCount = Game.Instance.NumberLocalPlayers > 1 || PlayerRelationshipData.Dictionary[settings.LastSelectedPlayerRelationship].IsVs ? 2 : 1;
        List<GameBoard> boards = new List<GameBoard>();
        for (int i = 0; i < boardCount; i++)
        {
            // Board indices are 0 and, when present, 1.
            GameBoard board = new GameBoard((byte)i, true);
            board.Width = settings.LastBoardWidth;
            board.Height = settings.LastBoardHeight;
            board.FinishSizeSet();
            board.IsQuickGame = true;
            board.ThemeFolder = Theme.ThemeFolder;
            board.TimeLimit = TimeLimitSeconds;
            // Every board gets the same last-used settings, so both boards start with identical
            // rules.
            board.GameStyles.AddRange(settings.LastSelectedGameStyles);
            board.ActionDifficulty = settings.LastSelectedActionDifficulty;
            board.AIDifficulty = settings.LastSelectedAIDifficulty;
            board.PlayerRelationship = settings.LastSelectedPlayerRelationship;
            board.ChanceForSpecialBlock = settings.LastSelectedSpecialBlockFrequency;
            foreach (SpecialBlockGroup group in settings.LastIncludedSpecialBlocks)
                board.AddAllowedSpecialBlocks(group);
            boards.Add(board);
        }
        Game.Instance.StartBoards(boards, Theme);
    }
}

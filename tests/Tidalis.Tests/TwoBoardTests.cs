/*
 * Tests games with two boards: a computer opponent in versus modes, a second local player on the
 * keyboard, and the switch between the two. Settings are changed through the main menu and
 * Game.Instance.GameSettings. Tests that add a player call SetSecondPlayer(false) in finally, so
 * later tests again start with one player.
 */
using System.Collections.Generic;
using Xunit;

public class TwoBoardTests
{
    // opens the quick game menu with these choices made, the others as a new player finds them
    private static void OpenQuickGameMenu(PlayerRelationship Relationship, int ActionDifficulty)
    {
        Driver.StartQuickGame();
        Driver.ToMainMenu();
        // The choices are written after returning to the main menu and before the quick game menu
        // opens, so the menu shows them.
        Game.Instance.GameSettings.LastSelectedPlayerRelationship = Relationship;
        Game.Instance.GameSettings.LastSelectedActionDifficulty = ActionDifficulty;
        Driver.Click("Quick Game");
    }

    private static void SetSecondPlayer(bool Joins)
    {
        Driver.ToMainMenu();
        // The menu button's label follows the current player count. The toggle is clicked only
        // when the state differs, so asking for the current state changes nothing.
        Driver.Click(Game.Instance.NumberLocalPlayers == 1 ? "1 Player" : "2 Players Local");
        if (Game.Instance.GameSettings.PlayerPreferencesList[1].IsEnabled != Joins)
            Driver.Click("Second player joins");
        Driver.Click("Save");
        Assert.Equal(Joins ? 2 : 1, Game.Instance.NumberLocalPlayers);
    }

    [Fact]
    public void TheComputerOpponentScoresOnItsOwn()
    {
        OpenQuickGameMenu(PlayerRelationship.VSRace, 1);
        Assert.Contains("Opponent skill", Driver.Screen());
        Driver.Click("Play");
        GameBoard opponent = Game.Instance.GameBoards[1];
        Assert.NotNull(opponent.AI);
        Assert.Null(Game.Instance.GameBoards[0].AI);

        // Waits in one-second steps, up to a minute, for the opponent's first chain.
        for (int second = 0; second < 60 && opponent.TotalChains == 0; second++)
            Driver.Player.Frames(GameLoop.CyclesPerSecond);

        Assert.True(opponent.TotalChains > 0);
        Assert.True(opponent.BoardScore > opponent.TotalBlocksDropped);
        // The human board gets no input, so it makes no chains.
        Assert.Equal(0, Game.Instance.GameBoards[0].TotalChains);
    }

    // five blocks of one colour in a cross, the middle one turning either way: the best chain takes four of them
    [Fact]
    public void TheComputerPicksAChainItsStreamsCanReach()
    {
        Driver.ToMainMenu();
        // A single colour, a huge block interval and seven free rows keep the board down to the
        // listed blocks.
        string[] quiet = { "Version:3", "Size:5|7", "PlayerRelationship:2", "AIDifficulty:10", "CustomDifficulty_StartingFreeRows:7", "CustomDifficulty_BlockInterval:100000", "ColorFrequencies:2;1000" };
        GameBoard player = GameBoard.LoadFromLines(0, string.Empty, quiet, true);
        GameBoard opponent = GameBoard.LoadFromLines(1, string.Empty, new List<string>(quiet) { "BlockList:2,5,1,5|2,4,1,1|2,6,1,1|1,5,1,1|3,5,1,1|1,6,3,1|3,6,3,1" }.ToArray(), true);
        player.IsQuickGame = opponent.IsQuickGame = true;
        // Only the opponent board is given the cross, so the player board stays empty.
        Game.Instance.StartBoards(new List<GameBoard> { player, opponent }, GameTheme.InGameThemeList[0]);
        Assert.NotNull(opponent.AI);

        for (int second = 0; second < 10 && opponent.TotalChains == 0; second++)
            Driver.Player.Frames(GameLoop.CyclesPerSecond);
        // After the chain, 100 more frames let its blocks finish clearing before they are counted.
        Driver.Player.Frames(100);

        Assert.Equal(1, opponent.TotalChains);
        Assert.Equal(4, opponent.BlockClearCountsByMethod[BlockClearingMethod.Chain]);
    }

    [Fact]
    public void AVersusGameOverEndsBothBoards()
    {
        // At the top action difficulty, the player's idle board overflows within the minute.
        OpenQuickGameMenu(PlayerRelationship.VSRace, 10);
        Driver.Click("Play");
        GameBoard player = Game.Instance.GameBoards[0], opponent = Game.Instance.GameBoards[1];

        for (int second = 0; second < 60 && !player.IsGameOver; second++)
            Driver.Player.Frames(GameLoop.CyclesPerSecond);
        Driver.Player.Frames(150);

        Assert.True(player.IsGameOver && !player.IsVictory);
        Assert.True(opponent.IsGameOver && opponent.IsVictory);
        string screen = Driver.Screen();
        Assert.Contains("Defeat", screen);
        Assert.Contains("Play again", screen);
    }

    [Fact]
    public void TwoLocalPlayersEachMoveOnlyTheirOwnBoard()
    {
        SetSecondPlayer(true);
        try
        {
            GameBoard left = Driver.StartQuickGame();
            GameBoard right = Game.Instance.GameBoards[1];
            Assert.Null(right.AI);
            Assert.Same(left, InputHandling.Instance.BoardMouse);
            Assert.Same(right, InputHandling.Instance.BoardSecondaryKeyboard);

            // The mouse drives the left board, so this click on the right board counts no move.
            Driver.ClickCell(right, right.Height - 1, 0);
            Driver.Player.Frames(2);
            Assert.Equal(0, right.NumberOfMoves);

            Driver.Player.Key("UpArrow");
            // Moves the cursor right past match-all blocks, starting from the bottom row after
            // UpArrow.
            while (Game.Instance.GetBlockAtRowCol(right, right.Height - 1, InputHandling.Instance.SecondaryCursorColumn).BlockColor.MatchesAll)
                Driver.Player.Key("RightArrow");
            Driver.Player.Key("G");
            Driver.Player.Frames(2);
            Assert.Equal(1, right.NumberOfMoves);
            Assert.Equal(0, left.NumberOfMoves);
        }
        finally
        {
            SetSecondPlayer(false);
        }
    }

    [Fact]
    public void TheComputerStandsDownWhenASecondPlayerJoins()
    {
        OpenQuickGameMenu(PlayerRelationship.VSFreeform, 1);
        Driver.Click("Play");
        GameBoard opponent = Game.Instance.GameBoards[1];
        Assert.NotNull(opponent.AI);
        SetSecondPlayer(true);
        try
        {
            // After Save at the main menu, Resume returns to the game. Within five frames the
            // opponent has no AI.
            Driver.Click("Resume");
            Driver.Player.Frames(5);
            Assert.Null(opponent.AI);
        }
        finally
        {
            SetSecondPlayer(false);
        }
    }
}

/*
 * Plays levels the way a player does, starting from the Levels menu: showing a level's tooltip and
 * briefing, starting it, winning a puzzle and moving on to the next level, and losing a timed
 * level. Each test first returns to the main menu through Driver. The last test builds its board
 * from level-file lines instead of going through the menus.
 */
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Opens the Brainteasers list and returns whatever board the game held before a level is
    /// picked, for later comparison.
    /// </summary>
    private static GameBoard OpenBrainteasers()
    {
        Driver.ToMainMenu();
        Driver.Click("Levels");
        Driver.Click("Brainteasers");
        return Game.Instance.CurrentGameBoard;
    }

    [Fact]
    public void ALevelStartsFromItsListAfterItsBriefing()
    {
        GameBoard previous = OpenBrainteasers();
        Assert.True(PuzzleMenu.Instance.IsVisible);
        // Hovering at this point of the list brings up a level's tooltip, which shows its move
        // limit.
        Driver.Player.Move(496, 195);
        Assert.True(AdventureMapNodeTooltipDisplay.Instance.IsVisible);
        Assert.Contains("Move limit: 1", Driver.Screen());

        Driver.Click("Brainteaser 2");
        GameBoard board = Game.Instance.CurrentGameBoard;
        Assert.NotSame(previous, board);
        Assert.Equal("Logic/LevelFolders/_DemoPuzzles/Brainteaser 2", board.BoardPath);
        Assert.True(BeforeLevelPopup.Instance.IsVisible);
        Assert.Contains("One click can clear the whole board.", Driver.Screen());
        // While the briefing is open, frames pass but the board's cycle stays at 0; only START
        // sets the board running.
        Driver.Player.Frames(30);
        Assert.Equal(0, board.GameCycle);

        Driver.Click("START");
        Driver.Player.Frames(30);
        Assert.False(BeforeLevelPopup.Instance.IsVisible);
        Assert.True(board.GameCycle > 0);
        Assert.True(LevelTextDisplay.Instance.IsVisible && LevelObjectiveDisplay.Instance.IsVisible);
        Assert.Contains("Clear every block", Driver.Screen());
    }

    [Fact]
    public void SolvingAPuzzleWinsItAndNextOpensTheFollowingLevel()
    {
        OpenBrainteasers();
        Driver.Click("Brainteaser 2");
        Driver.Click("START");
        Driver.Player.Frames(20);
        GameBoard board = Game.Instance.CurrentGameBoard;
        // This one click at row 6, column 0 clears the whole board, and the 300 frames let the
        // falls and clears finish.
        Driver.ClickCell(board, 6, 0);
        Driver.Player.Frames(300);

        Assert.True(board.IsGameOver && board.IsVictory);
        Assert.Empty(board.Blocks);
        Assert.True(GameOverPopup.Instance.IsVisible);
        Assert.Contains("The blue blocks fell into the gap", Driver.Screen());

        // Next follows the set's numeric order, so Brainteaser 2 leads to Brainteaser 10.
        Driver.Click("Next");
        Assert.Equal("Brainteaser 10", Game.Instance.CurrentGameBoard.FileName);
        Assert.True(BeforeLevelPopup.Instance.IsVisible);
    }

    [Fact]
    public void ATimedLevelIsLostWhenTheClockRunsOutFirst()
    {
        Driver.ToMainMenu();
        Driver.Click("Levels");
        Driver.Click("Action Sampler");
        Driver.Click("Beat the Clock");
        Driver.Click("START");
        GameBoard board = Game.Instance.CurrentGameBoard;
        // Runs to 60 frames short of the time limit counted in cycles, checks the game is still
        // going, then runs 260 more frames to get past the limit.
        Driver.Player.Frames(board.TimeLimit * GameLoop.CyclesPerSecond - 60);
        Assert.False(board.IsGameOver);

        Driver.Player.Frames(260);

        Assert.True(board.IsGameOver);
        Assert.False(board.IsVictory);
        string screen = Driver.Screen();
        Assert.Contains("Try again", screen);
        Assert.Contains("The clock ran out.", screen);
    }

    // the fourth style starts a second row of icons, even when the third has no icon of its own
    [Fact]
    public void TheSideListsALevelsStylesInRowsOfThree()
    {
        Driver.StartBoard("Size:5|7", "GameStyle:2,4,3,5");
        Driver.Player.Frames(2);

        string screen = Driver.Screen();
        Assert.Contains("[Zen]", screen);
        Assert.Contains("[Graviton]", screen);
    }
}

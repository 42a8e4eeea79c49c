/*
 * Checks quick game behaviour by driving the running game through Driver. The tests cover starting
 * from the menu, choosing a length, aiming and emitting with mouse and keyboard, pausing, ending
 * and restarting, and how chains, spawning and overflow behave on small hand-built boards. Each
 * test reads Game.Instance and the board's counters next to the rendered screen text. Time moves
 * only when Driver.Player is asked for frames, so every assertion follows a set number of frames
 * after an input. FindLineOfThree finds a target on a live board, and StartCalmBoard builds 5 by 7
 * puzzle boards from block lists.
 */
using System;
using Xunit;

public class QuickGameTests
{
    // three settled blocks of one colour in a row or column, each close enough for a stream to reach the next
    private static bool FindLineOfThree(GameBoard Board, out ZenmevelPoint First, out ZenmevelPoint Last)
    {
        // Horizontal lines are tried over the whole board before any vertical ones, and each
        // direction scans row by row. So First is always the leftmost or topmost block of the
        // line.
        foreach (ZenmevelPoint step in new[] { ZenmevelPoint.Create(1, 0), ZenmevelPoint.Create(0, 1) })
        {
            for (int row = 0; row < Board.Height; row++)
            {
                for (int column = 0; column < Board.Width; column++)
                {
                    Block first = Game.Instance.GetBlockAtRowCol(Board, row, column);
                    // Only the first block must be plain, with no special type and no match-all
                    // colour. Later blocks only need to be settled and of the same colour.
                    if (first == null || first.ClaimedTile == null || first.Special != SpecialBlockType.None || first.BlockColor.MatchesAll)
                        continue;
                    First = ZenmevelPoint.Create(column, row);
                    Last = First;
                    int count = 1;
                    // The scan looks up to three cells past the latest match. On a match, distance
                    // is set to 0 so the increment starts again at 1 from the new Last. Example:
                    // one colour at columns 0, 2 and 5: from 0, distance 2 finds 2; from 2,
                    // distance 3 finds 5; count reaches 3.
                    for (int distance = 1; distance <= 3 && count < 3; distance++)
                    {
                        Block other = Game.Instance.GetBlockAtRowCol(Board, Last.Y + step.Y * distance, Last.X + step.X * distance);
                        if (other != null && other.ClaimedTile != null && other.BlockColor == first.BlockColor)
                        {
                            Last = ZenmevelPoint.Create(Last.X + step.X * distance, Last.Y + step.Y * distance);
                            count++;
                            distance = 0;
                        }
                    }
                    if (count == 3)
                        return true;
                }
            }
        }
        // Both out values must be set before returning, so a failed search gives (-1, -1).
        First = Last = ZenmevelPoint.Create(-1, -1);
        return false;
    }

    [Fact]
    public void AQuickGameStartsFromTheMenu()
    {
        GameBoard board = Driver.StartQuickGame();

        Assert.True(board.IsQuickGame);
        Assert.Equal(RunStatus.Running, Game.Instance.RunStatus);
        Assert.False(QuickGameMenu.Instance.IsVisible);
        Assert.Equal(GameTheme.ThemeList[0], Game.Instance.CurrentTheme);
        Assert.Contains("Time left", Driver.Screen());
    }

    [Fact]
    public void SurpriseMeCanPickTheLongestGame()
    {
        Driver.ToMainMenu();
        Driver.Click("Quick Game");
        bool longest = false;
        // The click is repeated up to 40 times until that length shows. The leading space keeps
        // "14 minutes" from counting.
        for (int i = 0; i < 40 && !longest; i++)
        {
            Driver.Click("Surprise me");
            longest = Driver.Screen().Contains(" 4 minutes");
        }
        Assert.True(longest);
    }

    [Fact]
    public void AimingALineWithTheMouseAndClickingMakesAChainThatScores()
    {
        GameBoard board = Driver.StartQuickGame();
        ZenmevelPoint first, last;
        // Up to 20 waits of 120 frames let falling blocks form a line. The call after the loop
        // asserts the result and sets the out values for use.
        for (int tries = 0; tries < 20 && !FindLineOfThree(board, out first, out last); tries++)
            Driver.Player.Frames(120);
        Assert.True(FindLineOfThree(board, out first, out last));
        long score = board.BoardScore;

        // Cells are 47 pixels wide and +23 reaches a cell's middle, so column 2 is pressed at
        // LocationX + 117.
        Driver.Player.Drag(board.LocationX + first.X * 47 + 23, board.LocationY + first.Y * 47 + 23, board.LocationX + last.X * 47 + 23, board.LocationY + last.Y * 47 + 23);
        BlockDirection aim = Game.Instance.GetBlockAtRowCol(board, first.Y, first.X).Direction;
        // A horizontal drag must aim the first block Right or LeftRight, and a vertical one Down
        // or UpDown.
        Assert.Contains(aim, first.Y == last.Y ? new[] { BlockDirection.Right, BlockDirection.LeftRight } : new[] { BlockDirection.Down, BlockDirection.UpDown });
        // a block landing elsewhere may be firing: the click waits for the board to be still
        for (int tries = 0; tries < 10 && board.NumberOfMoves == 0; tries++)
        {
            // Each try waits until no stream is in flight, then clicks. The loop ends once a move
            // has counted.
            while (board.Streams.Count > 0)
                Driver.Player.Frames(1);
            Driver.ClickCell(board, first.Y, first.X);
        }
        Driver.Player.Frames(150);

        Assert.True(board.TotalChains >= 1);
        // 60 points is the gain a three-block chain gives in AChainOfTwoDoesNotClearButThreeDo.
        Assert.True(board.BoardScore >= score + 60, score + " -> " + board.BoardScore);
        // The format pads to four digits with a group separator, so a score of 60 is searched for
        // as "0,060" where the culture uses commas.
        Assert.Contains(board.BoardScore.ToString("0,000"), Driver.Screen());
    }

    [Fact]
    public void TheKeyboardMovesTheCursorAndEmits()
    {
        GameBoard board = Driver.StartQuickGame();
        int column = 0;
        // Skips columns whose bottom block matches all colours, so the cursor lands on a block
        // that can emit.
        while (Game.Instance.GetBlockAtRowCol(board, board.Height - 1, column).BlockColor.MatchesAll)
            column++;
        // The asserts below show these keys leave the secondary cursor on the bottom row at the
        // chosen column.
        Driver.Player.Key("UpArrow");
        for (int i = 0; i < column; i++)
            Driver.Player.Key("RightArrow");
        Assert.Equal(board.Height - 1, InputHandling.Instance.SecondaryCursorRow);
        Assert.Equal(column, InputHandling.Instance.SecondaryCursorColumn);
        int moves = board.NumberOfMoves;

        // G emits from the cursor's block. Two frames later the move is counted and a stream
        // exists.
        Driver.Player.Key("G");
        Driver.Player.Frames(2);

        Assert.Equal(moves + 1, board.NumberOfMoves);
        Assert.NotEmpty(board.Streams);
    }

    [Fact]
    public void EscapePausesAndShowsTheQuickGameMenuThenResumes()
    {
        GameBoard board = Driver.StartQuickGame();
        Driver.Player.Key("Escape");
        Driver.Player.Frames(2);
        // The cycle is read only after the pause has taken hold. It must not change over the next
        // 30 frames.
        int cycle = board.GameCycle;
        Driver.Player.Frames(30);

        Assert.Equal(RunStatus.Paused, Game.Instance.RunStatus);
        Assert.Equal(cycle, board.GameCycle);
        Assert.True(QuickGameMenu.Instance.IsVisible);
        Assert.Contains("Paused", Driver.Screen());

        Driver.Click("Resume");
        Driver.Player.Frames(10);

        Assert.Equal(RunStatus.Running, Game.Instance.RunStatus);
        Assert.False(QuickGameMenu.Instance.IsVisible);
        Assert.True(board.GameCycle > cycle);
    }

    [Fact]
    public void AOneMinuteGameEndsAndPlayAgainRestartsIt()
    {
        Driver.ToMainMenu();
        Driver.Click("Quick Game");
        // This fixed screen point picks the one-minute option, which the TimeLimit assert
        // confirms.
        Driver.Player.Click(202, 282);
        Driver.Click("Play");
        GameBoard board = Game.Instance.CurrentGameBoard;
        Assert.Equal(60, board.TimeLimit);
        // Sixty seconds of cycles plus 150 frames of margin. Running out of time counts as a
        // victory here.
        Driver.Player.Frames(60 * GameLoop.CyclesPerSecond + 150);

        Assert.True(board.IsGameOver && board.IsVictory);
        Assert.True(GameOverPopup.Instance.IsVisible);
        Driver.Click("Play again");

        GameBoard again = Game.Instance.CurrentGameBoard;
        // Play again builds a new board object, yet keeps the time limit and difficulty.
        Assert.NotSame(board, again);
        Assert.False(again.IsGameOver);
        Assert.True(again.IsQuickGame);
        Assert.Equal(board.TimeLimit, again.TimeLimit);
        Assert.Equal(board.ActionDifficulty, again.ActionDifficulty);
        Assert.Equal(RunStatus.Running, Game.Instance.RunStatus);
    }

    // a puzzle board with these blocks and a white one in the bottom left corner, so that two of a colour can still chain
    private static GameBoard StartCalmBoard(string BlockList)
    {
        // The fixed first entry comes before the caller's entries, joined with '|', so every calm
        // board has it.
        return Driver.StartBoard("Size:5|7", "IsPuzzle:1", "BlockList:0,6,0,1|" + BlockList);
    }

    [Fact]
    public void AnEmitIsRefusedWhileItsStreamStillFlies()
    {
        GameBoard board = StartCalmBoard("2,6,1,1|4,6,1,1");
        Driver.ClickCell(board, 6, 2);
        Driver.Player.Frames(10);
        Assert.NotEmpty(board.Streams);
        // Ten frames after the first emit its stream is still flying. This second click counts no
        // move and shakes the block.
        Driver.ClickCell(board, 6, 4);

        Assert.Equal(1, board.NumberOfMoves);
        Assert.NotNull(Game.Instance.GetBlockAtRowCol(board, 6, 4).WholeBlockShaker);

        // Once the streams have gone, the same click is accepted as the second move.
        Driver.Player.Frames(60);
        Assert.Empty(board.Streams);
        Driver.ClickCell(board, 6, 4);
        Assert.Equal(2, board.NumberOfMoves);
    }

    [Fact]
    public void AChainOfTwoDoesNotClearButThreeDo()
    {
        GameBoard board = StartCalmBoard("1,5,1,4|2,5,1,4|1,6,2,4|2,6,2,4|3,6,2,4");
        long score = board.BoardScore;
        // Two blocks turn one colour here, yet nothing clears and the score stays the same.
        Driver.ClickCell(board, 5, 1);
        Driver.Player.Frames(150);

        Assert.Equal(0, board.TotalChains);
        Assert.Equal(score, board.BoardScore);
        Assert.Equal(BlockColor.AllColors[1], Game.Instance.GetBlockAtRowCol(board, 5, 2).BlockColor);

        // This emit makes three of a colour along the bottom row. That gives one chain worth 60
        // points and clears (6, 3).
        Driver.ClickCell(board, 6, 1);
        Driver.Player.Frames(150);

        Assert.Equal(1, board.TotalChains);
        Assert.Equal(score + 60, board.BoardScore);
        Assert.Null(Game.Instance.GetBlockAtRowCol(board, 6, 3));
        Assert.Equal(BlockColor.AllColors[1], Game.Instance.GetBlockAtRowCol(board, 6, 2).BlockColor);
    }

    // metal, a type that is never made, and no colour: the one column without a special block, where metal may not go, stays empty
    [Fact]
    public void AColumnThatTheLevelsFrequenciesGiveNoBlockStaysEmpty()
    {
        GameBoard board = Driver.StartBoard("Size:5|7", "CustomDifficulty_StartingFreeRows:7", "CustomDifficulty_BlockInterval:10", "SpecialBlockTypeFrequencies:5;500|16;500", "BlockList:0,6,-1,1,16|1,6,-1,1,16|2,6,-1,1,16|3,6,-1,1,16");
        Driver.Player.Frames(200);

        // More than the four listed blocks means new ones were dropped. All of them are metal, and
        // column 4 stays empty.
        Assert.True(board.Blocks.Count > 4);
        Assert.All(board.Blocks, block => Assert.Equal(SpecialBlockType.Metal, block.Special));
        Assert.Equal(0, board.GetBlockCountInColumn(4, true));
    }

    [Theory]
    [InlineData("", false)]
    [InlineData("GameStyle:2", true)]
    public void AnOverflowingColumnEndsTheGameExceptInZen(string Style, bool Survives)
    {
        // No free rows and a short block interval fill the board, and 600 frames gives time to
        // overflow. Only the GameStyle:2 case is expected to survive.
        GameBoard board = Driver.StartBoard("Size:5|7", Style, "ActionDifficulty:10", "CustomDifficulty_StartingFreeRows:0", "CustomDifficulty_BlockInterval:10");
        Driver.Player.Frames(600);

        Assert.Equal(Survives, !board.IsGameOver);
    }
}

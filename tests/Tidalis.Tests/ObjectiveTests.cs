/*
 * Checks level objectives: their text form survives a round trip, puzzles are won by playing them,
 * action objectives are judged against the counters a board records, and AND and OR collections
 * combine as their names say. Objectives are looked up by type among a board's win objectives and
 * then its loss objectives. Some tests play boards in the running game through Driver. Others load
 * a board, set its counters directly and then ask an objective whether that board meets it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

public class ObjectiveTests
{
    /// <summary>
    /// Loads a level by its path under Logic/LevelFolders as board index 0.
    /// </summary>
    private static GameBoard Load(string Level)
    {
        return GameBoard.Load(0, "Logic/LevelFolders/" + Level, false);
    }

    /// <summary>
    /// Lazily yields the win objectives first and then the loss objectives.
    /// </summary>
    private static IEnumerable<LevelObjective> AllObjectives(GameBoard Board)
    {
        foreach (LevelObjective objective in Board.SpecialWinObjective.GetObjectives())
            yield return objective;
        foreach (LevelObjective objective in Board.SpecialLossObjective.GetObjectives())
            yield return objective;
    }

    /// <summary>
    /// Returns the first objective of the given type, or null. Callers use the result directly, so
    /// a type that is missing fails the test with a null reference.
    /// </summary>
    private static LevelObjective Find(GameBoard Board, LevelObjectiveType Type)
    {
        foreach (LevelObjective objective in AllObjectives(Board))
        {
            if (objective.ObjectiveType == Type)
                return objective;
        }
        return null;
    }

    /// <summary>
    /// Builds the objective's text form, the same form DeserializeFromString reads back.
    /// </summary>
    private static string Serialize(LevelObjective Objective)
    {
        StringBuilder builder = new StringBuilder();
        Objective.SerializeToStringBuilder(builder);
        return builder.ToString();
    }

    [Fact]
    public void EveryObjectiveKindInTheLevelFilesSurvivesASerializeAndParseRoundTrip()
    {
        Driver.Player.Frames(1);
        Dictionary<LevelObjectiveType, LevelObjective> kinds = new Dictionary<LevelObjectiveType, LevelObjective>();
        // Walks every level file of every set and keeps, for each objective type, the last
        // objective of that type it finds.
        foreach (GameLevelSet set in GameLevelSet.LevelSetListFull)
        {
            set.ResetLevels();
            foreach (string file in set.levelFileNamesAll)
            {
                foreach (LevelObjective objective in AllObjectives(Load(set.LevelSetFolder + "/" + file)))
                    kinds[objective.ObjectiveType] = objective;
            }
        }

        // Every type the editor offers must appear in some level. Its text must parse back to the
        // same type, serialize to the same text and give the same description.
        foreach (LevelObjectiveType type in LevelObjective.ObjectiveTypesAvailableThroughEditor)
        {
            Assert.True(kinds.ContainsKey(type), type + " is in no level");
            string text = Serialize(kinds[type]);
            LevelObjective parsed = LevelObjective.DeserializeFromString(text);
            Assert.Equal(type, parsed.ObjectiveType);
            Assert.Equal(text, Serialize(parsed));
            Assert.Equal(kinds[type].ObjectiveDescription, parsed.ObjectiveDescription);
        }
        // Text whose number field does not parse gives null.
        Assert.Null(LevelObjective.DeserializeFromString("4;not a number"));
    }

    [Theory]
    [InlineData("_DemoPuzzles/Brainteaser 10", 1, "ALL_BLOCKS_CLEARED X_COMBOS_OF_GTE_Y_DEPTH")]
    [InlineData("_DemoPuzzles/Brainteaser 25", 0, "ALL_BLOCKS_OF_COLOR_CLEARED")]
    [InlineData("_Basic Tutorials/Basic 2", 0, "SPECIFIC_COLOR_BLOCK_CLEAR_COUNT")]
    [InlineData("_Advanced Tutorials/Advanced 1", 0, "ALL_BLOCKS_OF_COLOR_CLEARED")]
    [InlineData("_Advanced Tutorials/Advanced 2", 0, "X_DISTINCT_LINE_CLEARS_OF_GTE_Y_SIMULTANEOUS_LINES X_LINE_CLEARS")]
    [InlineData("_Special Block Tutorials/Special 1", 0, "UNCHAR_COUNT")]
    [InlineData("_Special Block Tutorials/Special 2", 0, "SPECIFIC_SPECIAL_BLOCK_CLEAR_COUNT SPECIAL_BLOCK_GROUP_CLEAR_COUNT ALL_BLOCKS_OF_SPECIAL_TYPE_CLEARED X_BLOCKS_OF_SPECIAL_GROUP_REMAINING")]
    public void APuzzleIsWonByPlayingItsWinObjectives(string Level, int Column, string Kinds)
    {
        Driver.ToMainMenu();
        // The set is named by the part of the path before the slash, and its levels are reset
        // before the level is loaded.
        GameLevelSet.LevelSetDictionary[Level.Split('/')[0]].ResetLevels();
        Game.Instance.LoadLevelForPlay("Logic/LevelFolders/" + Level, false);
        Driver.Player.Frames(2);
        Driver.Click("START");
        Driver.Player.Frames(20);
        GameBoard board = Game.Instance.CurrentGameBoard;
        // Before the click, none of the listed objectives is met yet.
        foreach (string kind in Kinds.Split(' '))
            Assert.False(Find(board, Enum.Parse<LevelObjectiveType>(kind)).GetIsFulfilledForBoard(board), kind);

        // One click on the bottom row at the given column solves the level, and the 300 frames let
        // the clears and falls finish.
        Driver.ClickCell(board, board.Height - 1, Column);
        Driver.Player.Frames(300);

        foreach (string kind in Kinds.Split(' '))
            Assert.True(Find(board, Enum.Parse<LevelObjectiveType>(kind)).GetIsFulfilledForBoard(board), kind);
        Assert.True(board.IsGameOver && board.IsVictory);
    }

    [Fact]
    public void AChainThatEmptiesAFullRowCountsAsALineClearButAPartialOneDoesNot()
    {
        GameBoard board = Driver.StartBoard("Size:5|7", "IsPuzzle:1", "BlockList:0,6,1,4|1,6,1,4|2,6,1,4|3,6,1,4|4,6,1,4|0,5,2,4|1,5,2,4|2,5,2,4|3,5,0,1");
        // The first click clears blocks without emptying a whole row, so no line clear is
        // recorded. The second click empties row 6 and is recorded as one clear of a single line.
        Driver.ClickCell(board, 5, 0);
        Driver.Player.Frames(200);
        Assert.Empty(board.LineClearsBySimultaneousLineCount);

        Driver.ClickCell(board, 6, 0);
        Driver.Player.Frames(200);
        // The key is the number of lines cleared at once, here 1, and the value is how many such
        // clears happened.
        Assert.Equal(1, board.LineClearsBySimultaneousLineCount[1]);
    }

    // the action levels' objectives, checked against what a board records as it is played
    [Theory]
    [InlineData("_Sampler/Sampler 2", LevelObjectiveType.BLOCK_CLEAR_COUNT)]
    [InlineData("_Sampler/Sampler 1", LevelObjectiveType.SCORE)]
    [InlineData("Levels For Tidalis Main Story/Story 1", LevelObjectiveType.X_CHAINS_OF_GTE_Y_BLOCKS)]
    [InlineData("Levels For Tidalis Main Story/Story 1", LevelObjectiveType.X_COMBOS_OF_GTE_Y_BLOCKS)]
    [InlineData("_Sampler/Sampler 3", LevelObjectiveType.X_COMBOS_OF_GTE_Y_CHAINS)]
    [InlineData("_Sampler/Sampler 3", LevelObjectiveType.X_BLOCKS_DROPPED)]
    [InlineData("_Sampler/Sampler 3", LevelObjectiveType.ALL_COLUMNS_OF_X_HEIGHT)]
    public void AnActionObjectiveIsMetByWhatTheBoardRecords(string Level, LevelObjectiveType Type)
    {
        Driver.Player.Frames(1);
        GameBoard board = Load(Level);
        LevelObjective objective = Find(board, Type);
        // Maps each objective type to a setter for the counter that objective reads. record(0)
        // sets the counter to zero, and record(1) sets it to a value the test expects to meet the
        // level's target, for example 30 chain clears for BLOCK_CLEAR_COUNT or a score of 500 for
        // SCORE. Any other type, here ALL_COLUMNS_OF_X_HEIGHT, stacks 11 blocks in every column
        // for record(1) and adds none for record(0).
        Action<int> record = Type switch
        {
            LevelObjectiveType.BLOCK_CLEAR_COUNT => n => board.BlockClearCountsByMethod[BlockClearingMethod.Chain] = n * 30,
            LevelObjectiveType.SCORE => n => board.BoardScore = n * 500,
            LevelObjectiveType.X_CHAINS_OF_GTE_Y_BLOCKS => n => board.ChainsByBlockCount[3] = n * 3,
            LevelObjectiveType.X_COMBOS_OF_GTE_Y_BLOCKS => n => board.CombosByBlockCount[6] = n,
            LevelObjectiveType.X_COMBOS_OF_GTE_Y_CHAINS => n => board.CombosByChainCount[2] = n,
            LevelObjectiveType.X_BLOCKS_DROPPED => n => board.TotalBlocksDropped = n * 20,
            _ => n => FillColumns(board, n * 11)
        };

        record(0);
        Assert.False(objective.GetIsFulfilledForBoard(board));
        record(1);
        Assert.True(objective.GetIsFulfilledForBoard(board));
    }

    /// <summary>
    /// Stacks Height blocks in each column, from the bottom row up, with no special type and the
    /// color at index 1. Each block is placed at simulation coordinates: the column times
    /// BlockSizeSim, and the row counted up from the bottom.
    /// </summary>
    private static void FillColumns(GameBoard Board, int Height)
    {
        for (int column = 0; column < Board.Width; column++)
        {
            for (int row = 0; row < Height; row++)
            {
                Block block = Block.GetNextFree(Board);
                block.SetX(column * Configuration.BlockSizeSim, true);
                block.SetY((Board.Height - 1 - row) * Configuration.BlockSizeSim, true);
                block.SetBlockDesc(SpecialBlockType.None, BlockColor.AllColors[1]);
                Board.AddBlock(block, false, false);
            }
        }
    }

    [Fact]
    public void AWallLeftOnAPuzzleBoardDoesNotKeepItFromBeingCleared()
    {
        GameBoard board = Driver.StartBoard("Size:5|7", "IsPuzzle:1", "BlockList:0,6,1,4|1,6,1,4|2,6,1,4|4,6,-1,1,22", "SpecialWinObjective:BEGIN_AND|10;0;0;1;0|END_AND");
        Driver.ClickCell(board, 6, 0);
        Driver.Player.Frames(300);
        // One block, the wall, is still on the board after the clear, yet the game ends in
        // victory.
        Assert.Single(board.Blocks);
        Assert.True(board.IsGameOver && board.IsVictory);
    }

    // in a game of two boards the left one alone has met each of these, on its own board but not for the two
    [Fact]
    public void InAGameOfTwoBoardsEachBoardIsMeasuredAgainstItsOwnShare()
    {
        Driver.ToMainMenu();
        // Both boards come from the same lines but get different board indices, 0 and 1, and the
        // game starts them together.
        GameBoard left = GameBoard.LoadFromLines(0, string.Empty, new[] { "Version:3", "Size:5|7", "CustomDifficulty_StartingFreeRows:7" }, true);
        GameBoard right = GameBoard.LoadFromLines(1, string.Empty, new[] { "Version:3", "Size:5|7", "CustomDifficulty_StartingFreeRows:7" }, true);
        Game.Instance.StartBoards(new List<GameBoard> { left, right }, GameTheme.InGameThemeList[0]);
        // A stone placed at the bottom row of the right board gives that board a block the left
        // board does not have.
        Block stone = Block.GetNextFree(right);
        stone.SetY((right.Height - 1) * Configuration.BlockSizeSim, true);
        stone.SetBlockDesc(SpecialBlockType.Stone, BlockColor.AllColors[1]);
        right.AddBlock(stone, false, false);
        // These counters are set on the left board only.
        left.BoardScore = 500;
        left.BlockClearCountsByMethod[BlockClearingMethod.Chain] = 30;
        left.CombosByBlockCount[6] = 1;
        left.LineClearsBySimultaneousLineCount[2] = 1;
        left.TotalBlocksUncharred = 5;

        // Each text is deserialized fresh and checked three ways: it is met for the left board,
        // its first progress line is complete, and IsFulfilled is still false.
        foreach (string text in new[] { "1;30", "4;500;0;1;1", "6;1;6;0;1;1", "13;1;2;0;1;1", "14;2", "19;5;0", "10;0;0;1;0", "12;2;0;0;1;0", "15;0;0;1;0", "17;1;0;0;1;0" })
        {
            LevelObjective objective = LevelObjective.DeserializeFromString(text);
            Assert.True(objective.GetIsFulfilledForBoard(left), text);
            Assert.True(objective.GetProgressDescriptionForBoard(left)[0].IsComplete, text);
            Assert.False(objective.IsFulfilled, text);
        }
    }

    [Fact]
    public void AnAndCollectionNeedsEveryObjectiveAndAnOrCollectionOne()
    {
        Driver.Player.Frames(1);
        GameBoard and = Load("Levels For Tidalis Main Story/Story 1");
        // Story 1's win collection needs this chain count and the combo count together, so the
        // chain count alone is not enough.
        and.ChainsByBlockCount[3] = 3;
        Assert.False(and.SpecialWinObjective.GetIsFulfilledForBoard(and));
        and.CombosByBlockCount[6] = 1;
        Assert.True(and.SpecialWinObjective.GetIsFulfilledForBoard(and));

        GameBoard or = Load("_DemoPuzzles/Brainteaser 25");
        Assert.False(or.SpecialLossObjective.GetIsFulfilledForBoard(or));
        // Brainteaser 25's loss collection is met by this single counter on its own.
        or.ChainsByBlockCount[4] = 1;
        Assert.True(or.SpecialLossObjective.GetIsFulfilledForBoard(or));
    }
}

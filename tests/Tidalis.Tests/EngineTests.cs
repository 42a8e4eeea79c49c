/*
 * Exercises engine pieces of the running game: theme layers and moving sprites, how a theme load
 * reports a bad keyframe line, the sound pool's slots, the board and command state strings, the
 * summary of a finished game, and the debug speed keys. Every test works through Driver on the
 * single running game. Tests that change shared state, such as the FishingVillage theme, the debug
 * text or the busy sound slots, put it back or wait for it to clear. Sounds are observed by
 * capturing what the game prints while a sound is asked for.
 */
using System;
using System.Threading;
using Xunit;

public class EngineTests
{
    [Fact]
    public void ThemesLoadTheirLayersAndTheirSpritesMove()
    {
        // The title menu's single layer is checked before the quick game switches to an in-game
        // theme.
        Assert.Single(GameTheme.TitleMenu.Layers);
        GameBoard board = Driver.StartQuickGame();
        GameTheme theme = Game.Instance.CurrentTheme;
        Assert.Equal("FishingVillage", theme.ThemeFolder);
        Assert.Equal(3, theme.Layers.Count);
        GameThemeSprite clouds = theme.Layers[0].Sprites[0], water = theme.Layers[1].Sprites[0], boat = theme.Layers[1].Sprites[1];
        Assert.Equal(512, clouds.GetImage1().Width);
        // Positions are read before 60 frames run, so the NotEqual checks afterwards show that the
        // clouds drift and the water texture scrolls on their own.
        int cloudsX = clouds.LocationX.IntValue, waterUV = water.UVX.IntValue;

        Driver.Player.Frames(60);

        Assert.NotEqual(cloudsX, clouds.LocationX.IntValue);
        Assert.NotEqual(waterUV, water.UVX.IntValue);
        Assert.Equal(21, boat.KeyframeAnimation.FullFramesList.Length);
        // The debug text is where theme load errors appear, as the next test shows, so an empty
        // text means the theme loaded without complaint.
        Assert.Equal(string.Empty, GameDisplay.Instance.DebugText);
    }

    [Fact]
    public void AThemeWithABadKeyframeLineReportsItAndLoadsTheRest()
    {
        Driver.Player.Frames(1);
        GameTheme theme = GameTheme.ThemeDictionary["FishingVillage"];
        // The keyframe text puts one line with the non-numeric alpha "lots" between two valid
        // lines, and is compressed because the sprite line carries its keyframes in that form.
        string keyframes = Compressor.CompressStringBZip("7\n0:Alpha:1\n5:Alpha:lots\n10:Alpha:0.5\n");
        string still = Compressor.CompressStringBZip("0:Alpha:1\n");
        // This replaces the details of the shared FishingVillage theme with one layer named Test
        // that holds two sprites.
        theme.LoadDetailsFromLines(new[] { "Version:2", "Layer:1|0|Test", "Sprite:Boat|-|10|20|0|Boat|-|-|-|1|0|0|0|0|0|" + keyframes, "Sprite:Gull|-|30|40|0|Gull|-|-|-|1|0|0|0|0|0|" + still });
        try
        {
            theme.Update();
            Driver.Player.Frames(1);
            Thread.Sleep(100);
            theme.Update();
            Driver.Player.Frames(1);

            // The bad line is reported with the layer and sprite names and also shown on screen,
            // yet both sprites load: the first still gets an 11-frame animation and the second
            // keeps a LocationY of 40.
            Assert.Contains("(Test: Boat) Invalid Value '' for property ''", GameDisplay.Instance.DebugText);
            Assert.Contains("(Test: Boat) Invalid Value 'lots' for property 'Alpha'", GameDisplay.Instance.DebugText);
            Assert.Contains("Invalid Value 'lots'", Driver.Screen());
            Assert.Equal(2, theme.Layers[0].Sprites.Count);
            Assert.Equal(11, theme.Layers[0].Sprites[0].KeyframeAnimation.FullFramesList.Length);
            Assert.Equal(40, theme.Layers[0].Sprites[1].LocationY.IntValue);
        }
        finally
        {
            // Reloads the theme from its own files and clears the debug text, so a later test that
            // uses this theme finds its three layers and an empty debug text again.
            theme.LoadOrReload();
            GameDisplay.Instance.DebugText = string.Empty;
        }
    }

    /// <summary>
    /// Asks for one sound, runs a frame, and returns what the game printed; a sound that got a slot
    /// shows up as "Sound: " and its name.
    /// </summary>
    private static string Played(string Sound)
    {
        return Driver.Printed(() =>
        {
            Game.Instance.PlaySound(Sound);
            Driver.Player.Frames(1);
        });
    }

    [Fact]
    public void TheSoundPoolFreesItsSlotsWhenTheClipsEnd()
    {
        Driver.ToMainMenu();
        // Waiting and then running frames lets sounds from earlier tests finish, so the pool
        // starts with every slot free.
        Thread.Sleep(600);
        Driver.Player.Frames(20);
        int played = 0;
        // Asks for the 19 chain sounds Chain2 to Chain20 in quick succession; the test expects 15
        // of them to be heard and the rest refused while every slot is busy.
        for (int chain = 2; chain <= 20; chain++)
        {
            if (Played("Block3/Chain" + chain).Contains("Sound: Chain" + chain))
                played++;
        }
        Assert.Equal(15, played);
        // With the pool full, a different sound is refused too and prints nothing.
        Assert.DoesNotContain("Sound", Played("Buzz"));

        // Once the clips have had time to end, their slots are free again and Buzz is heard.
        Thread.Sleep(600);
        Driver.Player.Frames(20);

        Assert.Contains("Sound: Buzz", Played("Buzz"));
    }

    [Fact]
    public void ABoardStateStringCarriesTheBoardCompressedDataIncluded()
    {
        Driver.Player.Frames(1);
        GameBoard board = GameBoard.Load(0, "Logic/LevelFolders/_DemoPuzzles/Brainteaser 10", false);
        board.RankedScoreboard = "Harbour weekly";
        string state = board.SaveToStringBuilder().ToString();
        // The saved state begins with the level's compressed data, so a board can be rebuilt from
        // the string alone.
        Assert.StartsWith("CompressedData:", state);

        // Loading the string and saving it again gives the same text; the ranked scoreboard name,
        // blocks, walls, move limit and play text all come through, and Copy produces the same
        // string as well.
        GameBoard copy = GameBoard.LoadFromStateString(0, board.BoardPath, state, false);

        Assert.Equal(state, copy.SaveToStringBuilder().ToString());
        Assert.Equal("Harbour weekly", copy.RankedScoreboard);
        Assert.Equal(board.Blocks.Count, copy.Blocks.Count);
        Assert.True(copy.Tiles[5, 6].IsWall);
        Assert.Equal(1, copy.MoveLimit);
        Assert.Equal(board.DuringPlayText, copy.DuringPlayText);
        Assert.Equal(state, board.Copy().SaveToStringBuilder().ToString());
    }

    [Fact]
    public void AGameCommandSurvivesItsStateString()
    {
        GameCommand command = GameCommand.Create(GameCommandType.BlockEmission, 42, 1, 3);
        command.FillInt(7, 9);
        command.FillBool(true, false);
        command.FillString("a", "b");
        string state = command.CreateStateString();
        // The expected text pins down the exact field order and separators, so any change to the
        // format fails here.
        Assert.Equal("3|42|1|1#0|7#9||a#b|3", state);

        GameCommand copy = GameCommand.CreateFromStateString(state);

        Assert.Equal(GameCommandType.BlockEmission, copy.Type);
        Assert.Equal(42, copy.GameCycleToExecute);
        Assert.Equal(new[] { 7, 9 }, copy.IntData);
        Assert.Equal(state, copy.CreateStateString());
        // An empty state string gives null rather than a command.
        Assert.Null(GameCommand.CreateFromStateString(string.Empty));
    }

    [Fact]
    public void ARecordedGameSummarisesAFinishedGame()
    {
        Driver.ToMainMenu();
        Game.Instance.LoadLevelForPlay("Logic/LevelFolders/_DemoPuzzles/Brainteaser 2", false);
        Driver.Player.Frames(2);
        Driver.Click("START");
        Driver.Player.Frames(20);
        // A single click at row 6, column 0 solves this level; the 300 frames give the clears time
        // to finish and the game time to end.
        Driver.ClickCell(Game.Instance.CurrentGameBoard, 6, 0);
        Driver.Player.Frames(300);

        // The record is built from the finished boards: a win, one move, six blocks cleared, the
        // puzzle style, and the level and set names taken from the board path.
        RecordedGame record = new RecordedGame(Game.Instance.GameBoards);

        Assert.True(record.Won);
        Assert.Equal(Game.Instance.CurrentGameBoard.BoardScore, record.Score);
        Assert.Equal(1, record.ActualNumberOfMovesUsed);
        Assert.Equal(6, record.ActualNumberOfBlocksCleared);
        Assert.Equal(new[] { GameStyle.Puzzle }, record.GameStyles);
        Assert.Equal("Brainteaser 2", record.LevelFileName);
        Assert.Equal("_DemoPuzzles", record.LevelSetName);
        Assert.Equal(string.Empty, record.PlayerDescription);
    }

    [Fact]
    public void TheDebugSpeedKeysChangeTheCyclesAFrameRunsInPuzzlesOnly()
    {
        GameBoard board = Driver.StartBoard("Size:5|7", "IsPuzzle:1", "BlockList:0,6,0,1|1,6,1,1|2,6,1,1|3,6,1,1");
        // Counts how many game cycles the board advances over 64 frames at the current speed.
        Func<int> cyclesIn64Frames = () =>
        {
            int cycle = board.GameCycle;
            Driver.Player.Frames(64);
            return board.GameCycle - cycle;
        };
        int normal = cyclesIn64Frames();
        // From speed 0, Equals sets the speed to 1 and doubles the cycles per frame. Two Minus
        // presses then bring the rate down to half the normal one, and a final Equals returns the
        // speed to 0. Because of integer division, an odd normal count is halved rounding down.
        Driver.Player.Key("Equals");
        Assert.Equal(1, GameLoop.Instance.GameSpeed);
        Assert.Equal(2 * normal, cyclesIn64Frames());
        Driver.Player.Key("Minus");
        Driver.Player.Key("Minus");
        Assert.Equal(normal / 2, cyclesIn64Frames());
        Driver.Player.Key("Equals");
        Assert.Equal(0, GameLoop.Instance.GameSpeed);

        // A quick game is not a puzzle, so Equals leaves the speed at 0 and shows a message
        // instead.
        Driver.StartQuickGame();
        Driver.Player.Key("Equals");
        Assert.Equal(0, GameLoop.Instance.GameSpeed);
        Assert.Contains("The game speed can only change in puzzles,", Driver.Screen());
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's state and controller: the boards being played, their run status, and the images, animations and sounds
/// everything else draws and plays
/// </summary>
public class Game
{
    public static Game Instance = new Game();

    public static string GameVersionString = "Tidalis 1.0";
    public static bool IsLastOnGUICallBeforeActualRepaint;

    public GameBoard CurrentGameBoard;
    public List<GameBoard> GameBoards = new List<GameBoard>();
    public GameSettings GameSettings;
    public GameTheme CurrentTheme;
    public RunStatus RunStatus = RunStatus.GameStart;
    public bool IsMenuShowing;
    public bool ShowMenuRegardlessOfWindowState;
    public int NumberLocalPlayers = 1;
    public bool TestMode;
    public int ThemeOffsetX;
    public int ThemeOffsetY;
    public int TotalInGameSeconds;

    public Dictionary<string, GameImageAnimator> GlobalAnimators = new Dictionary<string, GameImageAnimator>();
    public Dictionary<string, GameSoundGroup> Sounds = new Dictionary<string, GameSoundGroup>();
    public Dictionary<SpecialBlockType, SpecialBlock> SpecialBlocks = new Dictionary<SpecialBlockType, SpecialBlock>();

    public Camera MainCameraCamera;
    public GameObject audioObj;
    public List<GameObject> audioObjects = new List<GameObject>();
    public AudioSource audioSource;
    public List<object> inProgressWWWs = new List<object>();

    private readonly Dictionary<string, GameImage> loadedImages = new Dictionary<string, GameImage>();
    private readonly Dictionary<int, SpriteObject> spritesBySize = new Dictionary<int, SpriteObject>();

    private Game()
    {
    }

    #region Run status
    public void SetRunStatus(RunStatus NewRunStatus, bool ShowPauseBar, bool SendNetworkMessage)
    {
        this.RunStatus = NewRunStatus;
        if (NewRunStatus == RunStatus.Running)
            ZenmevelGUIManager.Instance.HideAllWindows(); //back to the boards
    }

    /// <summary>
    /// True when every board is over, or with CountAnyBoard, when any board is
    /// </summary>
    public bool GetIsOverallGameOver(bool CountAnyBoard)
    {
        // With no boards, the game counts as not over in either mode.
        if (this.GameBoards.Count == 0)
            return false;
        foreach (GameBoard board in this.GameBoards)
        {
            // With CountAnyBoard, the first finished board returns true. Without it, the first
            // unfinished board returns false.
            if (board.IsGameOver == CountAnyBoard)
                return CountAnyBoard;
        }
        return !CountAnyBoard;
    }
    #endregion

    #region Starting games
    public void LoadLevelForPlay(string Filename, bool ShouldBeSyncedOverNetwork)
    {
        GameBoard board = GameBoard.Load(0, Filename, true);
        List<GameBoard> boards = new List<GameBoard>();
        boards.Add(board);
        // A second board is loaded from the same file for a second local player or for a versus
        // level.
        if (this.NumberLocalPlayers > 1 || board.PlayerRelationshipData.IsVs)
            boards.Add(GameBoard.Load(1, Filename, true));
        // An unknown theme folder falls back to the first in-game theme.
        GameTheme theme = GameTheme.ThemeDictionary.ContainsKey(board.ThemeFolder) ? GameTheme.ThemeDictionary[board.ThemeFolder] : GameTheme.InGameThemeList[0];
        StartBoards(boards, theme);
    }

    public void PlayAgain()
    {
        List<GameBoard> boards = new List<GameBoard>();
        foreach (GameBoard board in this.GameBoards)
            boards.Add(GameBoard.LoadFromStateString(board.BoardIndex, board.BoardPath, board.LastPreFinishLoadStateString, true));
        StartBoards(boards, this.CurrentTheme);
    }

    public void PlayNext()
    {
        // This throws KeyNotFoundException when the board's folder is not a known level set.
        GameLevelSet levelSet = GameLevelSet.LevelSetDictionary[this.CurrentGameBoard.LevelFolderName];
        LoadLevelForPlay(levelSet.GetLevelFilePathRelativeToApplicationDataFolder(this.CurrentGameBoard.NextBoardPath), false);
    }

    /// <summary>
    /// Replaces the boards in play with these (not yet finished) boards, and runs them
    /// </summary>
    public void StartBoards(List<GameBoard> Boards, GameTheme Theme)
    {
        // Every board gets the same seed, so their random streams start out identical.
        int seed = Configuration.RandomSeedBase;
        // All new boards are finished before the old ones are destroyed. FinishLoad does nothing
        // on a board that has already been finished.
        foreach (GameBoard board in Boards)
            board.FinishLoad(seed);
        foreach (GameBoard board in this.GameBoards)
            board.Destroy();
        this.GameBoards.Clear();
        this.GameBoards.AddRange(Boards);
        // Boards must not be empty, because index 0 becomes the current board.
        this.CurrentGameBoard = Boards[0];
        this.CurrentTheme = Theme;
        if (Theme != null)
            Theme.LoadThemeImages(true);

        // Input, cursors and displays are reset only after GameBoards holds the new boards, so
        // they pick up the new boards.
        ZenmevelGUIManager.Instance.HideAllWindows();
        InputHandling.Instance.AssignInputsToBoards();
        InputHandling.Instance.ReinitializeSecondaryCursor();
        InputHandling.Instance.ReinitializeTertiaryCursor();
        GameDisplay.Instance.ResetHUDButtonStatesForNewBoard();
        LevelTextDisplay.Instance.Reset();
        LevelObjectiveDisplay.Instance.Reset();
        SetRunStatus(RunStatus.Running, false, false);
    }

    public void ForceClose()
    {
        Application.Quit();
    }
    #endregion

    #region Board lookups
    public Block GetBlockAtRowCol(GameBoard Board, int Row, int Col)
    {
        if (Row < 0 || Row >= Board.Height || Col < 0 || Col >= Board.Width)
            return null;
        return Board.GetPrimaryBlockOnCell(Row, Col);
    }

    public GameBoardTile GetTileAtRowCol(GameBoard Board, int Row, int Col)
    {
        if (Row < 0 || Row >= Board.Height || Col < 0 || Col >= Board.Width)
            return null;
        // Tiles is indexed as [column, row].
        return Board.Tiles[Col, Row];
    }

    public Block GetBlockAtZenmevelPointSim(GameBoard Board, ZenmevelPoint PointSim)
    {
        return GetBlockAtZenmevelPointSim(Board, PointSim.X, PointSim.Y);
    }

    /// <summary>
    /// The living block whose square holds this sim point, if any
    /// </summary>
    public Block GetBlockAtZenmevelPointSim(GameBoard Board, int XSim, int YSim)
    {
        foreach (Block block in Board.Blocks)
        {
            // A non-negative DyingCountRemaining marks a dying block, and dying blocks are never
            // returned here.
            if (block.DyingCountRemaining >= 0)
                continue;
            // The bounds are half-open, so a point on an edge shared by two blocks belongs to the
            // right or lower block.
            if (XSim >= block.XSim && XSim < block.RightSim && YSim >= block.YSim && YSim < block.BottomSim)
                return block;
        }
        return null;
    }

    public GameBoardTile GetTileAtZenmevelPointSim(GameBoard Board, int XSim, int YSim)
    {
        // Negative points are rejected first because integer division truncates toward zero: -1
        // divided by the cell size gives 0, which would map onto row or column 0.
        if (XSim < 0 || YSim < 0)
            return null;
        return GetTileAtRowCol(Board, YSim / Configuration.BlockSizeSim, XSim / Configuration.BlockSizeSim);
    }

    /// <summary>
    /// The column (X) and row (Y) of a sim point, even outside the board
    /// </summary>
    public ZenmevelPoint BoardZenmevelPointToRowColUnconstrainedSim(GameBoard Board, ZenmevelPoint PointSim)
    {
        // Floor is used instead of integer division so that points left of or above the board land
        // in column or row -1 rather than 0.
        return ZenmevelPoint.Create((int)Math.Floor((double)PointSim.X / Configuration.BlockSizeSim),
            (int)Math.Floor((double)PointSim.Y / Configuration.BlockSizeSim));
    }

    public void AddStream(int LocationCenterXSim, int LocationCenterYSim, Chain Chain, GameBoard Board, BlockColor BlockColor, int XChangeSim, int YChangeSim,
        int OverridingStreamDistanceSim, int RemainingDistanceEnergizedSim, Block EmittingBlock, BoardStream ParentStream)
    {
        BoardStream stream = new BoardStream(LocationCenterXSim, LocationCenterYSim, Chain, Board, BlockColor, OverridingStreamDistanceSim,
            RemainingDistanceEnergizedSim, EmittingBlock, ParentStream);
        stream.XChangeSim = XChangeSim;
        stream.YChangeSim = YChangeSim;
        Board.Streams.Add(stream);
    }
    #endregion

    #region Images and animations
    /// <summary>
    /// An image under Resources/Images
    /// </summary>
    public GameImage GetGameImage(string Path)
    {
        return LoadImage(Path, true);
    }

    public GameImage LoadImage(string Path, bool LogIfMissing)
    {
        return LoadImageRaw("Images/" + Path, LogIfMissing);
    }

    public GameImage LoadImageRaw(string Path, bool LogIfMissing)
    {
        return LoadImageRaw(Path, LogIfMissing, true);
    }

    /// <summary>
    /// An image at this resource path; it has no texture when the file is missing. Everything loads at once here,
    /// so high priority changes nothing.
    /// </summary>
    public GameImage LoadImageRaw(string Path, bool LogIfMissing, bool IsHighPriorityLoad)
    {
        GameImage image;
        if (this.loadedImages.TryGetValue(Path, out image))
            return image;
        Texture texture = (Texture)Resources.Load(Path, typeof(Texture2D));
        if (texture == null && LogIfMissing)
            Debug.Log("Missing image: " + Path);
        // A missing image is cached too, with a null texture, so it is looked up and logged only
        // once per path.
        image = new GameImage(texture);
        this.loadedImages[Path] = image;
        return image;
    }

    /// <summary>
    /// Adds the frames of an animation: the images in the folder Resources/Images/(Folder), in name order
    /// </summary>
    public void FillAnimationList(List<GameImage> List, string Folder, bool IsHighPriorityLoad)
    {
        List<string> names = new List<string>();
        foreach (UnityEngine.Object texture in Resources.LoadAll("Images/" + Folder, typeof(Texture2D)))
            names.Add(texture.name);
        // Names are sorted here so the frame order never depends on the order LoadAll returns.
        names.Sort(new AlphanumComparator());
        foreach (string name in names)
            List.Add(LoadImageRaw("Images/" + Folder + "/" + name, false));
    }

    /// <summary>
    /// An animator over these frames, kept under its name among the global animators; the global ones are moved on
    /// every frame. There is none without frames.
    /// </summary>
    public GameImageAnimator LoadAnimator(string Name, List<GameImage> Frames, bool IsGlobal)
    {
        if (Frames.Count == 0)
            return null;
        GameImageAnimator animator = new GameImageAnimator(Frames, IsGlobal);
        // An animator with the same name replaces the earlier one.
        this.GlobalAnimators[Name] = animator;
        return animator;
    }

    /// <summary>
    /// The quad an image is drawn on, shared by all images of the same size
    /// </summary>
    public SpriteObject GetSpriteForImage(GameImage Img)
    {
        if (Img == null || Img.Texture == null)
            return null;
        // Sprites are keyed on the larger side, so a 64x32 image and a 32x64 image share one 64
        // quad.
        int size = Math.Max(Img.Width, Img.Height);
        SpriteObject sprite;
        if (!this.spritesBySize.TryGetValue(size, out sprite))
        {
            sprite = new SpriteObject(size, size / 2);
            SpriteObject.AllSpriteObjects.Add(sprite);
            this.spritesBySize[size] = sprite;
        }
        return sprite;
    }
    #endregion

    #region Sounds
    /// <summary>
    /// Plays Resources/Sounds/(SoundName), one of the sound groups made at start-up
    /// </summary>
    public void PlaySound(string SoundName)
    {
        GameSoundGroup group;
        // A sound name that was never registered is ignored without a message.
        if (this.Sounds.TryGetValue(SoundName, out group))
            group.Play();
    }
    #endregion
}

/*
 * Holds one player's board for a falling-block puzzle: grid and walls, the live block list, score,
 * difficulty and relationship settings, objectives and clear statistics. Every board is built by
 * LoadFromLines, which parses name:value lines from a resource, a state string or a copy. A board
 * becomes playable only after FinishLoad seeds its random generators, fills the starting rows and
 * settles the blocks. Each step, CheckTimer advances GameCycle within the network limits, runs the
 * GameCommands due that cycle and decides win or loss, while CheckForBlockAdd drops new blocks one
 * column at a time. Game-over and fast-forward changes are sent to the board host as GameCommands
 * rather than applied directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

public class GameBoard {
    /// <summary>
    /// Budget that frequency tables are measured against: when a level gives special-type
    /// frequencies but no color frequencies, whatever the specials leave of this total is shared
    /// among the colors.
    /// </summary>
    public const int MAXIMUM_OF_ALL_FREQUENCIES = 1000;
    /// <summary>
    /// Number of CheckIfCanBeWon calls to wait after a combo ends before judging whether a puzzle
    /// can still be cleared.
    /// </summary>
    private const int FRAMES_TO_WAIT_AFTER_COMBO_TO_CHECK = 100;
    /// <summary>
    /// Board size in cells; the Size line in LoadFromLines replaces these, and FinishSizeSet clamps
    /// them to the configured bounds.
    /// </summary>
    public int Width = 12;
    public int Height = 12;
    /// <summary>
    /// Board size in simulation units, derived in FinishSizeSet as cell count times BlockSizeSim;
    /// block XSim and YSim use this scale.
    /// </summary>
    public int SimPixelWidth;
    public int SimPixelHeight;
    /// <summary>
    /// Display sizes use BlockSizeDisp; the effective pair starts equal to the base pair in
    /// FinishSizeSet.
    /// </summary>
    public int BaseDisplayPixelWidth;
    public int BaseDisplayPixelHeight;
    public int EffectiveDisplayPixelWidth;
    public int EffectiveDisplayPixelHeight;
    /// <summary>
    /// Backing store for BoardScore; writes go through the property so a positive handicap can
    /// scale the gains.
    /// </summary>
    private long boardScore;
    public int NumberOfMoves;
    /// <summary>
    /// Move cap; -1, or any value up to 0, means no cap, since both CheckTimer and
    /// SaveToStringBuilder test MoveLimit &gt; 0.
    /// </summary>
    public int MoveLimit = -1;
    /// <summary>
    /// Only maintained under LimitedStreams, where CheckTimer refills it and caps it.
    /// </summary>
    public int StreamCredits;
    /// <summary>
    /// Denominator for the special-block roll in CreateRandomBlockInColumn: a special is made when
    /// a draw from 0 up to this value is below 10, so the default 1000 gives 10 in 1000.
    /// </summary>
    public int ChanceForSpecialBlock = 1000;
    public int ChanceForEmbeddedItem = 1000;
    /// <summary>
    /// BlockFallSpeedIncrease grows by one each time BlockFallSpeedSkipCount runs out under
    /// SpeedUp, and is subtracted from every new block interval in CheckForBlockAdd.
    /// </summary>
    public int BlockFallSpeedIncrease;
    public int BlockFallSpeedSkipCount;
    public int LastGameBoardBlockID = 0;
    public string DisplayMessageInsteadOfBoard = string.Empty;
    public string DisplayMessageAtTopOfBoard = string.Empty;
    public bool SkipObjectivesFromGameStyles = false;
    /// <summary>
    /// Tags queued commands; EnqueueGameCommand drops any command whose session index differs from
    /// this one.
    /// </summary>
    public int GameSessionIndex;
    public int GameSecond;
    public int GameSecondCycleCount;
    /// <summary>
    /// GameCycle is the step counter that queued commands are scheduled against;
    /// GameCyclesSinceSync counts steps since the last cycle-end report.
    /// </summary>
    public int GameCycle;
    public int GameCyclesSinceSync;
    /// <summary>
    /// -1 means no upper bound; otherwise CheckTimer advances only while GameCycle is below this
    /// value.
    /// </summary>
    public int MaxAllowedCycle = -1;
    /// <summary>
    /// When MustAuthorizeCycleCount is above 0, each CheckTimer call spends one AuthorizedCycles
    /// credit, and no cycle runs without one.
    /// </summary>
    public int MustAuthorizeCycleCount;
    public int AuthorizedCycles;
    public bool HasCheckedIn;
    public int LocationX;
    public int LocationY;
    public bool UseRenderScale;
    public float RenderScale = 1f;
    /// <summary>
    /// RandomForGeneratingBlocks picks block colors and types; Random picks directions, white-block
    /// rolls and starting-row gaps. Both are seeded from the value given to FinishLoad, so equal
    /// seeds produce equal block sequences.
    /// </summary>
    public MersenneTwister RandomForGeneratingBlocks;
    public MersenneTwister Random;
    public int HandicapPercent;
    /// <summary>
    /// Derived from HandicapPercent in the constructor; at most one of the two is non-zero, and
    /// BoardScore divides score gains by the positive one.
    /// </summary>
    public FInt HandicapPositiveMultiplier = Mat.Zero;
    public FInt HandicapNegativeMultiplier = Mat.Zero;
    private int actionDifficulty = 1;
    /// <summary>
    /// Custom difficulty overrides; -1 means keep the value from ActionDifficultyData, and
    /// CheckForCustomDifficulty copies any other value over it.
    /// </summary>
    public int CustomDifficulty_StartingFreeRows = -1;
    public int CustomDifficulty_MaxFreeRows = -1;
    public int CustomDifficulty_BlockInterval = -1;
    public int CustomDifficulty_AutoDisappearAfter = -1;
    public int AIDifficulty = 1;
    private PlayerRelationship playerRelationship = PlayerRelationship.Normal;
    /// <summary>
    /// Commands waiting for their GameCycleToExecute; CheckTimer runs them in that cycle and
    /// removes them.
    /// </summary>
    private List<GameCommand> QueuedGameCommands = new List<GameCommand>();
    public int ExecutedCommandCount;
    public GameBoardTile[,] Tiles;
    /// <summary>
    /// One byte per column, set to 5 for every column by FinishSizeSet.
    /// </summary>
    public byte[] ColumnDireLevels;
    public byte BoardIndex;

    public bool IsQuickGame = false;
    public bool IsAdventureGame = false;
    public bool IsTutorialLevel;
    public bool IsGameOver;
    public bool IsVictory;
    public bool IsHintsMode;
    public bool UsesOpposingColors;
    public bool IsDire;
    /// <summary>
    /// The applied fast-forward flags; the LastSet pair records the latest request, which may still
    /// be waiting on the board host.
    /// </summary>
    private bool isFastForwarding;
    private bool isUltraFastForwarding;
    public bool LastSetIsFastForwarding;
    public bool LastSetIsUltraFastForwarding;
    public BoardAI AI;
    public bool HasViewedStartingScreen;
    /// <summary>
    /// blocksToBeRemoved doubles as a scratch list in MoveAllBlocksAtLoad; Destroy releases
    /// whatever is still held in the removal and addition lists.
    /// </summary>
    public List<Block> blocksToBeRemoved = new List<Block>();
    public List<Block> blocksToBeAdded = new List<Block>();
    public List<Block> blocksToFireClearBehavior = new List<Block>();
    /// <summary>
    /// Optional weighted tables indexed by SpecialBlockType and by color index (nine slots); when
    /// either is set, CreateRandomBlockInColumn picks by weight instead of by the default rules.
    /// </summary>
    public int[] SpecialBlockTypeFrequencies;
    public int[] ColorFrequencies;
    /// <summary>
    /// Set to one second's worth of cycles by AfterGameOver on a win; -1 means no countdown.
    /// </summary>
    public int VictoryCountRemaining = -1;
    public readonly List<GameStyle> GameStyles = new List<GameStyle>();
    public bool HasTutorialFriendlyLoss;
    public ZenmevelPoint MouseCursorZenmevelPointSim;
    public ZenmevelPoint PriorDragMouseCursorZenmevelPointSim;
    public bool IsMouseDraggingBlocks;
    public Block LastSwitchedColorChangeBlock;
    public BlockColor MouseDraggingColor;
    public BlockColor HintColor;
    public long LastEmissionGameCycle;
    public Block LastMouseDragBlock;
    public bool HasRendered;
    public string ThemeFolder = string.Empty;
    /// <summary>
    /// Blocks and BlocksByID hold the same live blocks; AddBlock puts each block into both.
    /// </summary>
    public List<Block> Blocks = new List<Block>();
    public Dictionary<int, Block> BlocksByID = new Dictionary<int, Block>();
    public List<BoardStream> Streams = new List<BoardStream>();
    public List<BoardStreamTrail> StreamTrails = new List<BoardStreamTrail>();
    public List<BoardStreamExplosion> StreamExplosions = new List<BoardStreamExplosion>();
    public List<BoardWinEffect> WinEffects = new List<BoardWinEffect>();
    public List<BoardComboText> ComboTexts = new List<BoardComboText>();
    public List<BoardScoreText> ScoreTexts = new List<BoardScoreText>();
    public string NextBoardPath = string.Empty;
    public string BoardPath = string.Empty;
    public string FileName = string.Empty;
    public string DisplayName = string.Empty;
    public string AuthorName = string.Empty;
    public string RankedScoreboard = string.Empty;
    public string LevelFolderName = string.Empty;
    /// <summary>
    /// The full list feeds blocks added during play; the two filtered lists are used while
    /// FinishLoad seeds the board, the last one for the bottom row.
    /// </summary>
    public List<SpecialBlockGroupData> AllowedSpecialBlocksFull = new List<SpecialBlockGroupData>();
    public List<SpecialBlockGroupData> AllowedSpecialBlocksForStart = new List<SpecialBlockGroupData>();
    public List<SpecialBlockGroupData> AllowedSpecialBlocksForStartForBottomRow = new List<SpecialBlockGroupData>();
    /// <summary>
    /// Kept between BlockColor.MINIMUM_ALLOWED_DISTINCT_COLORS and STANDARD_COLOR_COUNT by the
    /// property setter.
    /// </summary>
    private int numberOfDistinctColors = BlockColor.STANDARD_COLOR_COUNT;
    /// <summary>
    /// -1 or 0 means no time limit, because every check is TimeLimit &gt; 0 against GameSecond.
    /// </summary>
    public int TimeLimit = -1;
    public string DuringPlayText = string.Empty;
    public string AfterWinText = string.Empty;
    public string AfterLossText = string.Empty;
    public int TotalBlocksDropped;
    public int TotalBlocksCleared;
    public int TotalBlocksUncharred;
    public int TotalBlocksCharred;
    public int TotalChains;
    public int TotalCombosOfMoreThanOneChain;

    /// <summary>
    /// LoadFromLines may replace these with deserialized collections; FinishLoad adds display
    /// strings and, for Solitaire, a drop-count goal.
    /// </summary>
    public LevelObjectiveCollection SpecialWinObjective = new LevelObjectiveCollection(true, false);
    public LevelObjectiveCollection SpecialLossObjective = new LevelObjectiveCollection(false, true);
    /// <summary>
    /// Filled by CountBlockForClearingObjectives; the per-color, per-type and per-group totals are
    /// pre-seeded with zero in the constructor because they are incremented without a key check.
    /// </summary>
    public Dictionary<BlockClearingMethod, int> BlockClearCountsByMethod = new Dictionary<BlockClearingMethod, int>();
    public Dictionary<BlockColor, int> BlockClearCountsByColor = new Dictionary<BlockColor, int>();
    public Dictionary<BlockColor, Dictionary<BlockClearingMethod, int>> BlockClearCountsByColorAndMethod
        = new Dictionary<BlockColor, Dictionary<BlockClearingMethod, int>>();
    public Dictionary<SpecialBlockType, int> BlockClearCountsBySpecialType = new Dictionary<SpecialBlockType, int>();
    public Dictionary<SpecialBlockType, Dictionary<BlockClearingMethod, int>> BlockClearCountsBySpecialTypeAndMethod
        = new Dictionary<SpecialBlockType, Dictionary<BlockClearingMethod, int>>();
    public Dictionary<SpecialBlockGroup, int> BlockClearCountsBySpecialGroup = new Dictionary<SpecialBlockGroup, int>();
    public Dictionary<SpecialBlockGroup, Dictionary<BlockClearingMethod, int>> BlockClearCountsBySpecialGroupAndMethod
        = new Dictionary<SpecialBlockGroup, Dictionary<BlockClearingMethod, int>>();
    /// <summary>
    /// Histograms keyed by size: chains by block count, combos by block count, by chain count and
    /// by greatest depth, and row clears by how many full rows a single chain emptied.
    /// </summary>
    public Dictionary<int, int> ChainsByBlockCount = new Dictionary<int, int>();
    public Dictionary<int, int> CombosByBlockCount = new Dictionary<int, int>();
    public Dictionary<int, int> CombosByChainCount = new Dictionary<int, int>();
    public Dictionary<int, int> CombosByDepth = new Dictionary<int, int>();
    public Dictionary<int, int> LineClearsBySimultaneousLineCount = new Dictionary<int, int>();

    /// <summary>
    /// State of the combo in progress, extended by CountChainForClearingObjectives and closed by
    /// CountCurrentComboForClearingObjectives.
    /// </summary>
    int BlocksInCurrentCombo;
    List<Chain> ChainsInCurrentCombo = new List<Chain>();
    public bool HasOngoingCombo;
    public long ScoreAtBeginningOfCombo;
    public int GreatestDepthInCurrentCombo;
    private const int COMBO_INACTIVITY_THRESHOLD = 20; // Measured in frames instead of cycles
    /// <summary>
    /// Consecutive frames in which CheckCurrentCombo saw nothing that could extend the combo.
    /// </summary>
    int numberOfFramesWithOngoingComboAndNoIndicationThatItWillContinue;

    /// <summary>
    /// Board text captured at the start of FinishLoad, before seeding and filling change the board.
    /// </summary>
    public string LastPreFinishLoadStateString = string.Empty;
    bool hasFinishedLoad;
    /// <summary>
    /// NextBlockCounter counts down to the next column fill in CheckForBlockAdd; NextBlockAddColumn
    /// is the column that fill will use.
    /// </summary>
    public int NextBlockCounter = 0;
    public int NextBlockAddColumn = 0;
    /// <summary>
    /// The last two colors picked by CheckForBlockAdd, used to avoid a third repeat.
    /// </summary>
    public BlockColor priorColor1;
    public BlockColor priorColor2;
    /// <summary>
    /// Fast-forward state seen on the previous CheckForBlockAdd call, so a change into fast-forward
    /// can be detected.
    /// </summary>
    bool wasFastForwarding = false;
    bool wasUltraFastForwarding = false;
    /// <summary>
    /// Consecutive CheckTimer checks spent in an end state (puzzle out of blocks, or move limit
    /// reached with the board settled) before a loss is declared.
    /// </summary>
    int gameOverSkipCount;

    /// <summary>
    /// Sets defaults through the property setters so ActionDifficultyData and
    /// PlayerRelationshipData get filled, zero-seeds the clear counters, and, when
    /// SetPlayerBasedSettings is true, reads the handicap for this BoardIndex from the player
    /// preferences.
    /// </summary>
    public GameBoard(byte BoardIndex, bool SetPlayerBasedSettings) {

        this.BoardIndex = BoardIndex;

        this.ActionDifficulty = 1;
        this.AIDifficulty = 1;
        this.PlayerRelationship = PlayerRelationship.Normal;

        // CountBlockForClearingObjectives increments these three dictionaries directly, so every
        // key must already exist with 0.
        foreach (BlockColor Color in BlockColor.AllColors) {
            BlockClearCountsByColor[Color] = 0;
        }
        // The loops stop before the Length sentinel, so each real type and group gets a key.
        for (SpecialBlockType Type = SpecialBlockType.None; Type < SpecialBlockType.Length; Type++) {
            BlockClearCountsBySpecialType[Type] = 0;
        }
        for (SpecialBlockGroup Type = SpecialBlockGroup.Glass; Type < SpecialBlockGroup.Length; Type++) {
            BlockClearCountsBySpecialGroup[Type] = 0;
        }

        // Only full loads read player preferences; otherwise the multipliers stay at their zero
        // field values.
        if (SetPlayerBasedSettings) {
            HandicapPercent = 0;
            // A missing settings object, list or entry leaves HandicapPercent at 0.
            if (Game.Instance.GameSettings != null && Game.Instance.GameSettings.PlayerPreferencesList != null
                && Game.Instance.GameSettings.PlayerPreferencesList.Count > BoardIndex
                && Game.Instance.GameSettings.PlayerPreferencesList[BoardIndex] != null) {
                HandicapPercent = Game.Instance.GameSettings.PlayerPreferencesList[BoardIndex].HandicapPercent;
            }

            if (HandicapPercent == 0) {
                HandicapPositiveMultiplier = Mat.Zero;
                HandicapNegativeMultiplier = Mat.Zero;
            } else if (HandicapPercent < 0) {
                int amount = Math.Abs(HandicapPercent);
                HandicapPositiveMultiplier = Mat.Zero;
                HandicapNegativeMultiplier = (FInt)amount / (FInt)100;
            } else { // is positive
                HandicapPositiveMultiplier = ((FInt)100 + (FInt)HandicapPercent) / (FInt)100;
                HandicapNegativeMultiplier = Mat.Zero;
            }
        }
    }

    /// <summary>
    /// Grid tints chosen by GridColor from the game-over state.
    /// </summary>
    private static Color gridColorNormal = Color.white;
    private static Color gridColorEditor = Color.yellow;
    private static Color gridColorWin = ColorMath.LightGreen;
    private static Color gridColorLose = Color.red;
    private static Color gridColorLoseTutorial = Color.yellow;

    // -------------------------
    // CALCULATED VARS
    public long BoardScore {
        get { return this.boardScore; }
        // Without a positive handicap the value is stored as given. With one, only the gain is
        // scaled: going from 100 to 130 with multiplier 1.5 adds 30 / 1.5 = 20, so the score
        // becomes 120. A gain that scales below 1 still adds 1, and drops or unchanged values are
        // stored directly.
        set {
            if (this.HandicapPositiveMultiplier <= Mat.Zero) {
                this.boardScore = value;
            } else {
                int increase = (int)(value - this.boardScore);
                if (increase >= 1) {
                    increase = (increase / this.HandicapPositiveMultiplier).IntValue;
                    if (increase < 1) increase = 1;
                    this.boardScore += increase;
                } else {
                    this.boardScore = value;
                }
            }
        }
    }

    /// <summary>
    /// The setter looks the value up in ActionDifficultyData.AllDifficulties, so it must be a valid
    /// index there, and then reapplies any custom overrides. LoadFromLines can set this before the
    /// override lines are read, which is why a full load calls CheckForCustomDifficulty again at
    /// the end.
    /// </summary>
    public int ActionDifficulty {
        get { return this.actionDifficulty; }
        set {
            this.actionDifficulty = value;
            this.ActionDifficultyData = ActionDifficultyData.AllDifficulties[value];
            this.CheckForCustomDifficulty();
        }
    }
    public ActionDifficultyData ActionDifficultyData;
    /// <summary>
    /// Does nothing when all four overrides are -1, leaving the entry taken from AllDifficulties in
    /// place. Otherwise it builds a new ActionDifficultyData for the current level, so the
    /// overrides are written to this board's own object and not to the AllDifficulties entry.
    /// </summary>
    private void CheckForCustomDifficulty() {
        if (this.CustomDifficulty_StartingFreeRows != -1
            || this.CustomDifficulty_MaxFreeRows != -1
            || this.CustomDifficulty_BlockInterval != -1
            || this.CustomDifficulty_AutoDisappearAfter != -1) {
            //all of these are interdependent. so how we do this is early re-instantiate the action difficulty
            this.ActionDifficultyData = new ActionDifficultyData(this.actionDifficulty);
            //then just overwrite whichever values called for it
            if (this.CustomDifficulty_StartingFreeRows != -1)
                this.ActionDifficultyData.StartingFreeRows = this.CustomDifficulty_StartingFreeRows;
            if (this.CustomDifficulty_MaxFreeRows != -1)
                this.ActionDifficultyData.MaxFreeRows = this.CustomDifficulty_MaxFreeRows;
            if (this.CustomDifficulty_BlockInterval != -1)
                this.ActionDifficultyData.BlockInterval = this.CustomDifficulty_BlockInterval;
            if (this.CustomDifficulty_AutoDisappearAfter != -1) {
                this.ActionDifficultyData.AutoDisappearAfter = this.CustomDifficulty_AutoDisappearAfter;
                // The warning follows the override: AutoDisappearAfter 30 gives a warning at 25.
                this.ActionDifficultyData.AutoDisappearWarning = this.ActionDifficultyData.AutoDisappearAfter - 5;
            }
        }
    }

    /// <summary>
    /// An unknown enum value falls back to Normal, so PlayerRelationshipData is always read with a
    /// key that exists.
    /// </summary>
    public PlayerRelationship PlayerRelationship {
        get { return this.playerRelationship; }
        set {
            if (!PlayerRelationshipData.Dictionary.ContainsKey(value)) {
                value = PlayerRelationship.Normal; //default it back if it's been set to a nonsense value
            }
            this.playerRelationship = value;
            this.PlayerRelationshipData = PlayerRelationshipData.Dictionary[value];
        }
    }
    public PlayerRelationshipData PlayerRelationshipData;

    /// <summary>
    /// Returns the live list, not a copy; changes made by callers affect what CheckTimer executes.
    /// </summary>
    public List<GameCommand> GetQueuedGameCommands() {
        return this.QueuedGameCommands;
    }
    /// <summary>
    /// Commands from another GameSessionIndex are dropped silently. A negative GameCycleToExecute
    /// is read as an offset from now: at cycle 100, -3 becomes 100 - (-3) = 103. A cycle already in
    /// the past throws, because CheckTimer only runs commands whose cycle equals GameCycle.
    /// </summary>
    public void EnqueueGameCommand(GameCommand Command) {
        if (Command.GameSessionIndex != this.GameSessionIndex) return; //EVIL HISTORY!

        if (Command.GameCycleToExecute < 0) Command.GameCycleToExecute = this.GameCycle - Command.GameCycleToExecute;
        if (Command.GameCycleToExecute < this.GameCycle) throw new Exception("Error: Tried to add command for cycle " + Command.GameCycleToExecute + " when it is already cycle " + this.GameCycle + " Command Details: " + Command.CreateStateString());

        this.QueuedGameCommands.Add(Command);
    }

    public bool IsFastForwarding {
        get { return this.isFastForwarding; }
    }
    public bool IsUltraFastForwarding {
        get { return this.isUltraFastForwarding; }
    }
    /// <summary>
    /// Always records the request in the LastSet fields. When it must be synced, the applied flags
    /// are left alone and a SetFastForwards command carrying both flags goes to the board host;
    /// only the unsynced path changes the flags here.
    /// </summary>
    public void SetIsFastForwarding(bool NewFastForwarding, bool NewUltraFastForwarding, string Flag, bool ShouldBeSyncedOverNetwork) {
        this.LastSetIsFastForwarding = NewFastForwarding;
        this.LastSetIsUltraFastForwarding = NewUltraFastForwarding;
        if (ShouldBeSyncedOverNetwork) {
            GameCommand c = GameCommand.Create(GameCommandType.SetFastForwards, -1, this.BoardIndex, this.GameSessionIndex);
            c.FillBool(new bool[] { NewFastForwarding, NewUltraFastForwarding });
            NetworkHandling.Instance.SendGameCommandToBoardHost(c);
        } else {
            this.isFastForwarding = NewFastForwarding;
            this.isUltraFastForwarding = NewUltraFastForwarding;
        }
    }

    /// <summary>
    /// Leaves the board unchanged; it only sends a ClaimVictoryOrDefeat command for this board and
    /// session to the board host.
    /// </summary>
    public void ClaimVictoryOrDefeat(bool ClaimingVictory) {
        GameCommand c = GameCommand.Create(GameCommandType.ClaimVictoryOrDefeat, -1, this.BoardIndex, this.GameSessionIndex);
        c.FillBool(new bool[] { ClaimingVictory });
        NetworkHandling.Instance.SendGameCommandToBoardHost(c);
    }

    public int NumberOfDistinctColors {
        get {
            return this.numberOfDistinctColors;
        }
        set {
            // Out-of-range values are ignored and the old count stays, so a bad
            // NumberOfDistinctColors line in a level has no effect.
            if (value < BlockColor.MINIMUM_ALLOWED_DISTINCT_COLORS || value > BlockColor.STANDARD_COLOR_COUNT) return;

            this.numberOfDistinctColors = value;
        }
    }

    /// <summary>
    /// Called by CheckTimer in place of advancing a cycle once seven cycles have run since the last
    /// sync.
    /// </summary>
    private void SyncAtCycle() {
        NetworkHandling.Instance.SendCycleEnding(this);
    }

    /// <summary>
    /// Resets the drag state; Destroy also calls this.
    /// </summary>
    public void ClearAfterDrag() {
        this.IsMouseDraggingBlocks = false;
        this.LastMouseDragBlock = null;
        this.MouseDraggingColor = null;
        this.HintColor = null;
    }

    public List<Block> WorkingDragBlocks = new List<Block>();

    /// <summary>
    /// Scratch array and last result for NonSpecialColumn, reused across calls.
    /// </summary>
    bool[] TempFreeColumns = new bool[Configuration.BoardMaxWidth];
    int LastNonSpecialColumnResult = -1;
    /// <summary>
    /// Returns the one column within Width that holds no special block, or -1 when there is none or
    /// more than one. On a 6-wide board with specials in columns 0, 1, 2, 4 and 5 it returns 3; if
    /// columns 3 and 4 were both free it would return -1. Blocks whose Column falls outside the
    /// array are ignored.
    /// </summary>
    public int NonSpecialColumn {
        get {
            for (int i = 0; i < Configuration.BoardMaxWidth; i++) {
                TempFreeColumns[i] = true;
            }

            Block block;
            int Column;
            for (int i = 0; i < this.Blocks.Count; i++) {
                block = this.Blocks[i];
                if (block.Special != SpecialBlockType.None) {
                    Column = block.Column;
                    if (Column >= 0 && Column < Configuration.BoardMaxWidth) TempFreeColumns[Column] = false;
                }
            }

            LastNonSpecialColumnResult = -1;
            for (int i = 0; i < this.Width && i < Configuration.BoardMaxWidth; i++) {
                if (TempFreeColumns[i]) {
                    if (LastNonSpecialColumnResult == -1) {
                        LastNonSpecialColumnResult = i;
                    } else {
                        LastNonSpecialColumnResult = -1;
                        break;
                    }
                }
            }
            return LastNonSpecialColumnResult;
        }
    }

    /// <summary>
    /// Turns a raw screen point into board simulation units: subtract the board's location, undo
    /// RenderScale when it is in use, then multiply by Configuration.SimScale. With LocationX 100,
    /// raw X 250 and RenderScale 2, X becomes 75 before scaling. The multiply is done in long and
    /// cast back to int.
    /// </summary>
    public ZenmevelPoint ConvertRawZenmevelPointToSimZenmevelPoint(ZenmevelPoint RawZenmevelPoint) {
        RawZenmevelPoint.X -= this.LocationX;
        RawZenmevelPoint.Y -= this.LocationY;
        if (this.UseRenderScale) {
            RawZenmevelPoint.X = Mathf.RoundToInt(RawZenmevelPoint.X / this.RenderScale);
            RawZenmevelPoint.Y = Mathf.RoundToInt(RawZenmevelPoint.Y / this.RenderScale);
        }
        RawZenmevelPoint.X = (int)((long)RawZenmevelPoint.X * Configuration.SimScale);
        RawZenmevelPoint.Y = (int)((long)RawZenmevelPoint.Y * Configuration.SimScale);
        return RawZenmevelPoint;
    }

    /// <summary>
    /// Updates the counters of the board that owns the block, which is block.Board and not
    /// necessarily this one: the total, the per-method tables when a clearing method is set, and
    /// the per-color, per-type and per-group totals. Blocks with no board are ignored.
    /// </summary>
    public void CountBlockForClearingObjectives(Block block) {
        if (block.Board == null) return;

        // Group is null when the special type belongs to no group; the group counts are then
        // skipped.
        SpecialBlockGroup? Group = SpecialBlockGroupData.GetGroupForType(block.Special);

        block.Board.TotalBlocksCleared++;
        // Nested tables are created on first use, and each count starts at 1 the first time its
        // key is seen.
        if (block.MethodByWhichIWasCleared != null) {
            if (!block.Board.BlockClearCountsByMethod.ContainsKey((BlockClearingMethod)block.MethodByWhichIWasCleared)) {
                block.Board.BlockClearCountsByMethod[(BlockClearingMethod)block.MethodByWhichIWasCleared]
                    = 1;
            } else {
                block.Board.BlockClearCountsByMethod[(BlockClearingMethod)block.MethodByWhichIWasCleared]++;
            }

            if (block.BlockColor != null) {
                if (!block.Board.BlockClearCountsByColorAndMethod.ContainsKey(block.BlockColor)) {
                    block.Board.BlockClearCountsByColorAndMethod[block.BlockColor]
                        = new Dictionary<BlockClearingMethod, int>();
                }
                if (!block.Board.BlockClearCountsByColorAndMethod[block.BlockColor].ContainsKey((BlockClearingMethod)block.MethodByWhichIWasCleared)) {
                    block.Board.BlockClearCountsByColorAndMethod[block.BlockColor][(BlockClearingMethod)block.MethodByWhichIWasCleared]
                        = 1;
                } else {
                    block.Board.BlockClearCountsByColorAndMethod[block.BlockColor][(BlockClearingMethod)block.MethodByWhichIWasCleared]++;
                }
            }
            // None and the Length sentinel are not real special types, so they are kept out of the
            // type tables.
            if (block.Special != SpecialBlockType.None && block.Special != SpecialBlockType.Length) {
                if (!block.Board.BlockClearCountsBySpecialTypeAndMethod.ContainsKey(block.Special)) {
                    block.Board.BlockClearCountsBySpecialTypeAndMethod[block.Special]
                        = new Dictionary<BlockClearingMethod, int>();
                }
                if (!block.Board.BlockClearCountsBySpecialTypeAndMethod[block.Special].ContainsKey((BlockClearingMethod)block.MethodByWhichIWasCleared)) {
                    block.Board.BlockClearCountsBySpecialTypeAndMethod[block.Special][(BlockClearingMethod)block.MethodByWhichIWasCleared]
                        = 1;
                } else {
                    block.Board.BlockClearCountsBySpecialTypeAndMethod[block.Special][(BlockClearingMethod)block.MethodByWhichIWasCleared]++;
                }

                if (Group != null) {
                    if (!block.Board.BlockClearCountsBySpecialGroupAndMethod.ContainsKey((SpecialBlockGroup)Group)) {
                        block.Board.BlockClearCountsBySpecialGroupAndMethod[(SpecialBlockGroup)Group]
                            = new Dictionary<BlockClearingMethod, int>();
                    }
                    if (!block.Board.BlockClearCountsBySpecialGroupAndMethod[(SpecialBlockGroup)Group].ContainsKey((BlockClearingMethod)block.MethodByWhichIWasCleared)) {
                        block.Board.BlockClearCountsBySpecialGroupAndMethod[(SpecialBlockGroup)Group][(BlockClearingMethod)block.MethodByWhichIWasCleared]
                            = 1;
                    } else {
                        block.Board.BlockClearCountsBySpecialGroupAndMethod[(SpecialBlockGroup)Group][(BlockClearingMethod)block.MethodByWhichIWasCleared]++;
                    }
                }
            }
        }

        if (block.BlockColor != null) {
            block.Board.BlockClearCountsByColor[block.BlockColor]++;
        }
        if (block.Special != SpecialBlockType.None && block.Special != SpecialBlockType.Length) {
            block.Board.BlockClearCountsBySpecialType[block.Special]++;
            if (Group != null) {
                block.Board.BlockClearCountsBySpecialGroup[(SpecialBlockGroup)Group]++;
            }
        }
    }

    // This is meant to count the number of total combos per chain, in case there was more than 1 chain in a combo.
    public void CountChainForClearingObjectives(Chain Chain) {
        TotalChains++;
        int FullRowsEmptied = 0;
        for (int Row = 0; Row < this.Height; Row++) {
            if (Chain.LivingBlocksInChain.FindAll(B => B.ClaimedTile != null && B.Row == Row).Count == this.Width) FullRowsEmptied++;
        }
        if (FullRowsEmptied > 0) {
            LineClearsBySimultaneousLineCount[FullRowsEmptied] = (LineClearsBySimultaneousLineCount.ContainsKey(FullRowsEmptied) ? LineClearsBySimultaneousLineCount[FullRowsEmptied] : 0) + 1;
        }

        if (ChainsByBlockCount.ContainsKey(Chain.BlocksInChainCount)) {
            ChainsByBlockCount[Chain.BlocksInChainCount]++;
        } else {
            ChainsByBlockCount[Chain.BlocksInChainCount] = 1;
        }

        this.BlocksInCurrentCombo += Chain.BlocksInChainCount;
        ChainsInCurrentCombo.Add(Chain);

        if (!HasOngoingCombo) {
            this.ScoreAtBeginningOfCombo = BoardScore;
            this.GreatestDepthInCurrentCombo = Chain.ChainNumberWithoutBonuses;
            this.HasOngoingCombo = true;
        } else if (this.GreatestDepthInCurrentCombo < Chain.ChainNumberWithoutBonuses) {
            this.GreatestDepthInCurrentCombo = Chain.ChainNumberWithoutBonuses;
        }
    }
    /// <summary>
    /// Closes the current combo: tallies it into the histograms and resets the combo state. Chains
    /// of depths 1, 2 and 3 with 15 blocks in total add one at CombosByBlockCount[15],
    /// CombosByChainCount[3] and CombosByDepth[3].
    /// </summary>
    public void CountCurrentComboForClearingObjectives() {
        if (ChainsInCurrentCombo.Count > 1) {
            TotalCombosOfMoreThanOneChain++;
        }

        int ChainCount = 0;
        int GreatestDepth = 0;
        int GreatestChainNumber = 0;
        foreach (var chain in ChainsInCurrentCombo) {
            ChainCount++;
            if (GreatestDepth < chain.ChainNumberWithoutBonuses) GreatestDepth = chain.ChainNumberWithoutBonuses;
            if (GreatestChainNumber < chain.ChainNumber) GreatestChainNumber = chain.ChainNumber;
        }

        if (CombosByBlockCount.ContainsKey(BlocksInCurrentCombo)) {
            CombosByBlockCount[BlocksInCurrentCombo]++;
        } else {
            CombosByBlockCount[BlocksInCurrentCombo] = 1;
        }
        if (CombosByChainCount.ContainsKey(ChainCount)) {
            CombosByChainCount[ChainCount]++;
        } else {
            CombosByChainCount[ChainCount] = 1;
        }
        if (CombosByDepth.ContainsKey(GreatestDepth)) {
            CombosByDepth[GreatestDepth]++;
        } else {
            CombosByDepth[GreatestDepth] = 1;
        }

        this.BlocksInCurrentCombo = 0;
        this.ChainsInCurrentCombo.Clear();
        this.HasOngoingCombo = false;
    }

    /// <summary>
    /// Runs once per frame. A combo is closed only after more than COMBO_INACTIVITY_THRESHOLD
    /// frames in a row with no stream, no block due for a hard landing and no dying block, so the
    /// 21st quiet frame closes it. While any stream exists the counter is neither raised nor reset.
    /// </summary>
    public void CheckCurrentCombo() {
        if (!HasOngoingCombo) {
            numberOfFramesWithOngoingComboAndNoIndicationThatItWillContinue = 0;
            return;
        }

        // Don't allow combo indicators to be considered if there is anything that could further the chain
        if (Streams.Count == 0) {
            foreach (Block b in this.Blocks) {
                // If there's any chance of another chain being made, stop the check
                if (b.WillHaveHardLanding || b.DyingCountRemaining >= 0) {
                    numberOfFramesWithOngoingComboAndNoIndicationThatItWillContinue = 0;
                    return;
                }
            }

            numberOfFramesWithOngoingComboAndNoIndicationThatItWillContinue++;
            if (numberOfFramesWithOngoingComboAndNoIndicationThatItWillContinue > COMBO_INACTIVITY_THRESHOLD) {
                CountCurrentComboForClearingObjectives();
                numberOfFramesWithOngoingComboAndNoIndicationThatItWillContinue = 0;
            }
        }
    }

    /// <summary>
    /// A victory takes precedence over the tutorial-friendly tint; while play goes on, the normal
    /// tint is used.
    /// </summary>
    public Color GridColor {
        get {
            if (this.IsGameOver) {
                if (this.IsVictory) {
                    return gridColorWin;
                } else if (this.HasTutorialFriendlyLoss) {
                    return gridColorLoseTutorial;
                } else {
                    return gridColorLose;
                }
            } else {
                return gridColorNormal;
            }
        }
    }

    /// <summary>
    /// True when the text for the current state (during play, after a win or after a loss) is
    /// non-empty.
    /// </summary>
    public bool HasLevelTextForCurrentState {
        get {
            if (this.IsGameOver) {
                if (this.IsVictory) {
                    return this.AfterWinText != string.Empty;
                } else {
                    return this.AfterLossText != string.Empty;
                }
            } else {
                return this.DuringPlayText != string.Empty;
            }
        }
    }

    public void ClearAllowedSpecialBlocks() {
        AllowedSpecialBlocksFull.Clear();
        AllowedSpecialBlocksForStart.Clear();
        AllowedSpecialBlocksForStartForBottomRow.Clear();
    }
    /// <summary>
    /// Adding a group a second time has no effect. The group also joins the start list when its
    /// data allows placement at start, and the bottom-row list when that is allowed; the two flags
    /// are checked independently.
    /// </summary>
    public void AddAllowedSpecialBlocks(SpecialBlockGroup Group) {
        SpecialBlockGroupData Data = SpecialBlockGroupData.Dictionary[Group];
        if (this.AllowedSpecialBlocksFull.Contains(Data)) return;

        this.AllowedSpecialBlocksFull.Add(Data);
        if (Data.CanBePlacedAtStart) {
            AllowedSpecialBlocksForStart.Add(Data);
        }
        if (Data.CanBePlacedAtStartOnBottomRow) {
            AllowedSpecialBlocksForStartForBottomRow.Add(Data);
        }
    }

    /// <summary>
    /// Makes an independent board by saving to text and loading it back with a full load. Line
    /// endings are normalized first, and any blank lines left over are skipped by LoadFromLines.
    /// The copy has not run FinishLoad, and only what SaveToStringBuilder writes carries over, so
    /// score and cycle counters start fresh.
    /// </summary>
    public GameBoard Copy() {
        //gotta do this by string because we need full loads
        StringBuilder Builder = SaveToStringBuilder();
        Builder = Builder.Replace("\r", "\n");
        Builder = Builder.Replace("\n\n", "\n");
        string[] lines = Builder.ToString().Split('\n');

        return LoadFromLines(this.BoardIndex, this.BoardPath, lines, true);
    }
    /// <summary>
    /// Clears the effect lists, stops the AI and returns every block to the pool through
    /// Block.Release. The while loop ends only if each Release takes its block out of Blocks.
    /// </summary>
    public void Destroy() {
        this.Streams.Clear();
        this.StreamTrails.Clear();
        this.StreamExplosions.Clear();

        if (this.AI != null) this.AI.Shutdown();

        this.ClearAfterDrag();
        while (this.Blocks.Count > 0) {
            Block.Release(this.Blocks[0]);
        }
        for (int i = 0; i < this.blocksToBeRemoved.Count; i++) {
            Block.Release(this.blocksToBeRemoved[i]);
        }
        this.blocksToBeRemoved.Clear();
        for (int i = 0; i < this.blocksToBeAdded.Count; i++) {
            Block.Release(this.blocksToBeAdded[i]);
        }
        this.blocksToBeAdded.Clear();
        this.blocksToFireClearBehavior.Clear();
    }

    /// <summary>
    /// Seeds RandomForGeneratingBlocks with the seed and Random with a value 100 away from it
    /// (above for seeds below 2000000, below otherwise), so the two generators never share a seed.
    /// </summary>
    private void InitializeBoardSpecificRandoms(int NextStartingRandomSeed) {
        var IntSeed = NextStartingRandomSeed;
        this.RandomForGeneratingBlocks = new MersenneTwister(IntSeed);

        if (IntSeed < 2000000) {
            Random = new MersenneTwister(IntSeed + 100);
        } else {
            Random = new MersenneTwister(IntSeed - 100);
        }
    }

    /// <summary>
    /// Reads a TextAsset from Resources and splits it on newlines. Any failure, including a missing
    /// asset, is swallowed and the method returns null.
    /// </summary>
    public static GameBoard Load(byte BoardIndex, string Filename, bool DoFullLoad) {
        string[] lines = null;
        try {
            lines = ((TextAsset)Resources.Load(Filename, typeof(TextAsset))).text.Split('\n');
        } catch (Exception) {
        }

        if (lines == null) return null;

        return LoadFromLines(BoardIndex, Filename, lines, DoFullLoad);
    }

    /// <summary>
    /// Normalizes line endings the same way Copy does and passes the lines to LoadFromLines.
    /// </summary>
    public static GameBoard LoadFromStateString(byte BoardIndex, string BoardPath, string StateString, bool DoFullLoad) {
        StateString = StateString.Replace("\r", "\n");
        StateString = StateString.Replace("\n\n", "\n");
        string[] lines = StateString.ToString().Split('\n');
        return LoadFromLines(BoardIndex, BoardPath, lines, DoFullLoad);
    }

    /// <summary>
    /// Builds a board from name:value lines. Line order matters: Size must precede WallList and
    /// BlockList, because the Size case creates Tiles and sets WidthMod and HeightMod, and Version
    /// must precede BlockList for the color shift. Unknown names and lines without a colon are
    /// skipped, and only the text between the first and second colon is used as the value.
    /// </summary>
    public static GameBoard LoadFromLines(byte BoardIndex, string BoardPath, string[] lines, bool DoFullLoad) {
        // Player handicaps are read only on a full load.
        GameBoard retVal = new GameBoard(BoardIndex, DoFullLoad);

        string[] nameAndValue;

        string name;
        string value;

        string[] xAndY, xAndYAndColorAndDirectionAndSpecial;

        int Version = 0;

        int WidthMod = 0;
        int HeightMod = 0;

        string CompressedString = string.Empty;
        // A compressed save is one CompressedData line near the top, and only the first five lines
        // are searched. The 15 characters skipped are the prefix itself, and the decompressed text
        // replaces the whole line array.
        for (int i = 0; i < lines.Length && i < 5; i++) {
            if (lines[i].StartsWith("CompressedData:")) {
                CompressedString = lines[i].Substring(15);
                break;
            }
        }
        if (CompressedString != string.Empty) {
            string Decompressed = Compressor.DecompressStringBZip(CompressedString);
            Decompressed = Decompressed.Replace('\r', '\n').Replace("\n\n", "\n");
            lines = Decompressed.Split('\n');
        }

        foreach (var stringLine in lines) {
            if (stringLine.Length == 0) {
                continue;
            }

            nameAndValue = stringLine.Split(':');

            if (nameAndValue.Length < 2) {
                continue;
            }

            name = nameAndValue[0];
            value = nameAndValue[1];

            switch (name) {
                case "Version":
                    Version = Convert.ToInt32(value);
                    break;
                case "Size":
                    try {

                        xAndY = value.Split('|');

                        retVal.Width = Convert.ToInt32(xAndY[0]);
                        retVal.Height = Convert.ToInt32(xAndY[1]);

                        // A saved width above BoardMaxWidth is cut to the maximum, and WidthMod
                        // becomes minus the excess, shifting wall and block columns left. With an
                        // excess of 4, a saved x of 5 lands at 1, while saved x values 0 to 3 go
                        // negative and are dropped. HeightMod does the same for rows.
                        if (retVal.Width > Configuration.BoardMaxWidth) {
                            WidthMod = Configuration.BoardMaxWidth - retVal.Width;
                            retVal.Width = Configuration.BoardMaxWidth;
                        }

                        if (retVal.Height > Configuration.BoardMaxHeight) {
                            HeightMod = Configuration.BoardMaxHeight - retVal.Height;
                            retVal.Height = Configuration.BoardMaxHeight;
                        }

                        // Clamps to both bounds and rebuilds Tiles, so a second Size line would
                        // discard any walls set before it.
                        retVal.FinishSizeSet();
                    } catch (Exception ex) {

                        throw ex;
                    }

                    break;
                case "ThemeFolder":
                    retVal.ThemeFolder = value;
                    break;
                // Maps to GameStyle.Puzzle; SaveToStringBuilder writes a GameStyle line and never
                // IsPuzzle.
                case "IsPuzzle":
                    retVal.GameStyles.Add(GameStyle.Puzzle);
                    break;
                case "GameStyle":
                    string[] XStyles = value.Split(',');
                    foreach (string XStyle in XStyles) {
                        retVal.GameStyles.Add((GameStyle)Convert.ToInt32(XStyle));
                    }
                    break;
                // Each entry is x,y; cells that fall outside the board after shifting are ignored.
                case "WallList":
                    int wX = 0;
                    int wY = 0;
                    try {
                        xAndY = value.Split('|');
                        foreach (var xAndYString in xAndY) {

                            xAndYAndColorAndDirectionAndSpecial = xAndYString.Split(',');
                            wX = Convert.ToInt32(xAndYAndColorAndDirectionAndSpecial[0]) + WidthMod;
                            wY = Convert.ToInt32(xAndYAndColorAndDirectionAndSpecial[1]) + HeightMod;

                            if (wX < 0)
                                continue;

                            if (wY < 0)
                                continue;

                            if (retVal.Width > wX && retVal.Height > wY) {

                                retVal.Tiles[wX, wY].IsWall = true;
                            }
                        }
                    } catch (Exception ex) {
                        throw new Exception(ex.ToString() + Environment.NewLine + "widthMod " + Convert.ToString(WidthMod)
                            + ", heightMod " + Convert.ToString(HeightMod)
                            );
                    }
                    break;
                // Each entry is x,y,color,direction, optionally followed by special type,
                // direction lock and boarded-up fields. Cell positions become simulation units
                // through BlockSizeSim. Rows are not checked against Height here; FinishLoad lifts
                // every block if any sits below the board.
                case "BlockList":
                    xAndY = value.Split('|');
                    Block B;
                    int X = 0;
                    int Y = 0;
                    int Color = 0;
                    try {
                        foreach (var xAndYString in xAndY) {
                            xAndYAndColorAndDirectionAndSpecial = xAndYString.Split(',');
                            X = Convert.ToInt32(xAndYAndColorAndDirectionAndSpecial[0]) + WidthMod;
                            Y = Convert.ToInt32(xAndYAndColorAndDirectionAndSpecial[1]) + HeightMod;

                            if (Y < 0 || X < 0 || X >= retVal.Width) continue;

                            Color = Convert.ToInt32(xAndYAndColorAndDirectionAndSpecial[2]);

                            // Version 0 color indexes are raised by one before lookup; in later
                            // versions -1 means a colorless block.
                            if (Version == 0) {
                                Color += 1;
                            }

                            B = Block.GetNextFree(retVal);
                            B.SetX(X * Configuration.BlockSizeSim, true);
                            B.SetY(Y * Configuration.BlockSizeSim, true);
                            // The block is first made plain, then given its special type, keeping
                            // its color, when a fifth field exists.
                            B.SetBlockDesc(SpecialBlockType.None, Color < 0 ? null : BlockColor.AllColors[Color]);
                            B.SetDirection((BlockDirection)Convert.ToInt32(xAndYAndColorAndDirectionAndSpecial[3]));

                            if (xAndYAndColorAndDirectionAndSpecial.Length > 4) {
                                B.SetBlockDesc((SpecialBlockType)Convert.ToInt32(xAndYAndColorAndDirectionAndSpecial[4]), B.BlockColor);
                            }
                            if (xAndYAndColorAndDirectionAndSpecial.Length > 5) {
                                B.IsDirectionLocked = Configuration.ReadBool(xAndYAndColorAndDirectionAndSpecial[5]);
                            }
                            if (xAndYAndColorAndDirectionAndSpecial.Length > 6) {
                                B.IsBoardedUp = Configuration.ReadBool(xAndYAndColorAndDirectionAndSpecial[6]);
                            }

                            // Added without score and without counting toward block-drop
                            // objectives.
                            retVal.AddBlock(B, false, false);
                        }
                    } catch (Exception ex) {
                        throw new Exception(ex.ToString() + Environment.NewLine +
                            "x:" + X + ", y:" + Y + ", widthMod " + Convert.ToString(WidthMod)
                            + ", heightMod " + Convert.ToString(HeightMod)
                            );
                    }

                    break;
                case "TimeLimit":
                    retVal.TimeLimit = Convert.ToInt32(value);
                    break;
                // These flag lines ignore their value: the line being present is enough to set the
                // flag.
                case "SkipObjectivesFromGameStyles":
                    retVal.SkipObjectivesFromGameStyles = true;
                    break;
                case "IsQuickGame":
                    retVal.IsQuickGame = true;
                    break;
                case "IsAdventureGame":
                    retVal.IsAdventureGame = true;
                    break;
                case "ChanceForSpecialBlock":
                    retVal.ChanceForSpecialBlock = Convert.ToInt32(value);
                    break;
                case "ChanceForEmbeddedItem":
                    retVal.ChanceForEmbeddedItem = Convert.ToInt32(value);
                    break;
                // Goes through the property, so an unknown difficulty index fails here.
                case "ActionDifficulty":
                    retVal.ActionDifficulty = Convert.ToInt32(value);
                    break;
                case "AIDifficulty":
                    retVal.AIDifficulty = Convert.ToInt32(value);
                    break;
                case "PlayerRelationship":
                    retVal.PlayerRelationship = (PlayerRelationship)Convert.ToInt32(value);
                    break;
                case "MoveLimit":
                    retVal.MoveLimit = Convert.ToInt32(value);
                    break;
                case "HasTutorialFriendlyLoss":
                    retVal.HasTutorialFriendlyLoss = Configuration.ReadBool(value);
                    break;
                // Text fields are stored BZip-compressed and decompressed on read, matching
                // SaveToStringBuilder.
                case "DuringPlayText":
                    retVal.DuringPlayText = Compressor.DecompressStringBZip(value);
                    break;
                case "AfterWinText":
                    retVal.AfterWinText = Compressor.DecompressStringBZip(value);
                    break;
                case "AfterLossText":
                    retVal.AfterLossText = Compressor.DecompressStringBZip(value);
                    break;
                case "DisplayName":
                    retVal.DisplayName = Compressor.DecompressStringBZip(value);
                    break;
                case "AuthorName":
                    retVal.AuthorName = Compressor.DecompressStringBZip(value);
                    break;
                case "RankedScoreboard":
                    retVal.RankedScoreboard = Compressor.DecompressStringBZip(value);
                    break;
                // Only a collection objective replaces the default; any other type, or a parse
                // that returns null, keeps the empty collection.
                case "SpecialWinObjective":
                    LevelObjective WinObjective = LevelObjective.DeserializeFromString(value);
                    if (WinObjective != null && WinObjective.ObjectiveType == LevelObjectiveType.COLLECTION) {
                        retVal.SpecialWinObjective = (LevelObjectiveCollection)WinObjective;
                    }
                    break;
                case "SpecialLossObjective":
                    LevelObjective LossObjective = LevelObjective.DeserializeFromString(value);
                    if (LossObjective != null && LossObjective.ObjectiveType == LevelObjectiveType.COLLECTION) {
                        retVal.SpecialLossObjective = (LevelObjectiveCollection)LossObjective;
                    }
                    break;
                case "NumberOfDistinctColors":
                    retVal.NumberOfDistinctColors = Convert.ToInt32(value);
                    break;
                // Entries are type;frequency separated by '|', and an empty entry ends the list.
                // Types that are not listed keep frequency 0.
                case "SpecialBlockTypeFrequencies":
                    retVal.SpecialBlockTypeFrequencies = new int[(int)SpecialBlockType.Length];
                    string[] Entries = value.Split('|');
                    foreach (string Entry in Entries) {
                        if (Entry == string.Empty) break;

                        string[] TypeAndFrequency = Entry.Split(';');
                        retVal.SpecialBlockTypeFrequencies[Convert.ToInt32(TypeAndFrequency[0])]
                            = Convert.ToInt32(TypeAndFrequency[1]);
                    }
                    break;
                // Same format as the special table, with color indexes into a nine-slot array.
                case "ColorFrequencies":
                    retVal.ColorFrequencies = new int[9]; // Length of BlockColor.AllColors
                    string[] Entries2 = value.Split('|');
                    foreach (string Entry in Entries2) {
                        if (Entry == string.Empty) break;

                        string[] IndexAndFrequency = Entry.Split(';');
                        retVal.ColorFrequencies[Convert.ToInt32(IndexAndFrequency[0])]
                            = Convert.ToInt32(IndexAndFrequency[1]);
                    }
                    break;
                // Comma-separated group numbers, added through AddAllowedSpecialBlocks so the
                // start lists are filled too.
                case "AllowedSpecialBlocks":
                    string[] Blocks = value.Split(',');
                    foreach (string Block in Blocks) {
                        retVal.AddAllowedSpecialBlocks((SpecialBlockGroup)Convert.ToInt32(Block));
                    }
                    break;
                case "CustomDifficulty_StartingFreeRows":
                    retVal.CustomDifficulty_StartingFreeRows = Convert.ToInt32(value);
                    break;
                case "CustomDifficulty_MaxFreeRows":
                    retVal.CustomDifficulty_MaxFreeRows = Convert.ToInt32(value);
                    break;
                case "CustomDifficulty_BlockInterval":
                    retVal.CustomDifficulty_BlockInterval = Convert.ToInt32(value);
                    break;
                case "CustomDifficulty_AutoDisappearAfter":
                    retVal.CustomDifficulty_AutoDisappearAfter = Convert.ToInt32(value);
                    break;
            }
        }

        // When only special frequencies were given, the colors get what is left of
        // MAXIMUM_OF_ALL_FREQUENCIES. Specials summing to 100 leave 900: under SunAndMoon, sun and
        // moon get 450 each; otherwise 900 is split evenly among the standard colors by integer
        // division. Index 0 and the other slots stay 0.
        if (retVal.SpecialBlockTypeFrequencies != null && retVal.ColorFrequencies == null) {
            int SpecialFrequencyTotal = 0;
            for (int i = 0; i < retVal.SpecialBlockTypeFrequencies.Length; i++) {
                SpecialFrequencyTotal += retVal.SpecialBlockTypeFrequencies[i];
            }
            int RemainingForColors = MAXIMUM_OF_ALL_FREQUENCIES - SpecialFrequencyTotal;
            retVal.ColorFrequencies = new int[9]; // Length of BlockColor.AllColors
            if (retVal.GameStyles.Contains(GameStyle.SunAndMoon)) {
                retVal.ColorFrequencies[BlockColor.COLOR_SUN] = RemainingForColors / 2;
                retVal.ColorFrequencies[BlockColor.COLOR_MOON] = RemainingForColors / 2;
            } else {
                for (int i = 1; i <= BlockColor.STANDARD_COLOR_COUNT; i++) { // Colors 1-6 are the core colors
                    retVal.ColorFrequencies[i] = RemainingForColors / BlockColor.STANDARD_COLOR_COUNT;
                }
            }
        }

        // LevelFolderName is the path segment before the file, so a path of
        // Levels/SetA/level_1.txt gives FileName level_1 and folder SetA.
        retVal.BoardPath = BoardPath;
        if (retVal.BoardPath != string.Empty) {
            retVal.FileName = Path.GetFileNameWithoutExtension(retVal.BoardPath);
            string[] Pieces = retVal.BoardPath.Split('/');
            if (Pieces.Length > 1) {
                retVal.LevelFolderName = Pieces[Pieces.Length - 2];
            }
        }
        // Without a stored name, the file name with its underscores removed is shown, so level_1
        // displays as level1.
        if (retVal.DisplayName == string.Empty) {
            retVal.DisplayName = retVal.FileName.Replace("_", string.Empty);
        }
        // Partial loads stop here without reapplying custom difficulty.
        if (!DoFullLoad) return retVal;
        
        // Reapplies the overrides in case the ActionDifficulty line came before them, or was
        // absent, which would have built ActionDifficultyData without them.
        retVal.CheckForCustomDifficulty();

        return retVal;
    }

    /// <summary>
    /// Writes the board in the format LoadFromLines reads. Most settings are written only when they
    /// differ from their 'none' value, but ChanceForSpecialBlock, ChanceForEmbeddedItem,
    /// ActionDifficulty, AIDifficulty and PlayerRelationship are always written. When a ranked
    /// scoreboard is present, the whole text is compressed into a single CompressedData line.
    /// </summary>
    public StringBuilder SaveToStringBuilder() {
        var sb = new StringBuilder();
        // LoadFromLines treats only Version 0 specially, so colors saved here are read back
        // unchanged.
        sb.AppendLine("Version:3"); // Version was reset

        sb.AppendLine("Size:" + Width + "|" + Height);

        if (ThemeFolder != string.Empty) {
            sb.AppendLine("ThemeFolder:" + ThemeFolder);
        }

        if (GameStyles.Count > 0) {
            sb.Append("GameStyle:");
            for (int i = 0; i < GameStyles.Count; i++) {
                if (i > 0) sb.Append(",");
                sb.Append(((int)GameStyles[i]).ToString());
            }
            sb.AppendLine();
        }

        if (TimeLimit > 0) {
            sb.AppendLine("TimeLimit:" + TimeLimit);
        }

        if (SkipObjectivesFromGameStyles) {
            sb.AppendLine("SkipObjectivesFromGameStyles:1");
        }

        if (IsQuickGame) {
            sb.AppendLine("IsQuickGame:1");
        }
        sb.AppendLine("ChanceForSpecialBlock:" + ChanceForSpecialBlock);
        sb.AppendLine("ChanceForEmbeddedItem:" + ChanceForEmbeddedItem);
        if (IsAdventureGame) {
            sb.AppendLine("IsAdventureGame:1");
        }
        sb.AppendLine("ActionDifficulty:" + ActionDifficulty);
        sb.AppendLine("AIDifficulty:" + AIDifficulty);
        sb.AppendLine("PlayerRelationship:" + ((int)this.PlayerRelationship).ToString());
        if (MoveLimit > 0) {
            sb.AppendLine("MoveLimit:" + MoveLimit);
        }

        if (HasTutorialFriendlyLoss) {
            sb.AppendLine("HasTutorialFriendlyLoss:1");
        }

        if (DuringPlayText != string.Empty) {
            sb.Append("DuringPlayText:");
            sb.AppendLine(Compressor.CompressStringBZip(DuringPlayText));
        }

        if (AfterWinText != string.Empty) {
            sb.Append("AfterWinText:");
            sb.AppendLine(Compressor.CompressStringBZip(AfterWinText));
        }

        if (AfterLossText != string.Empty) {
            sb.Append("AfterLossText:");
            sb.AppendLine(Compressor.CompressStringBZip(AfterLossText));
        }

        if (DisplayName != string.Empty) {
            sb.Append("DisplayName:");
            sb.AppendLine(Compressor.CompressStringBZip(DisplayName));
        }

        if (AuthorName != string.Empty) {
            sb.Append("AuthorName:");
            sb.AppendLine(Compressor.CompressStringBZip(AuthorName));
        }

        bool FirstOne = false;

        // Walls are collected into one WallList line of col,row pairs joined by '|', written only
        // if at least one wall exists.
        foreach (var tile in this.Tiles) {
            if (tile.Row >= this.Height || tile.Col >= this.Width) continue;

            if (tile.IsWall) {
                if (FirstOne) {
                    sb.Append("|");
                } else {
                    sb.Append("WallList:");
                    FirstOne = true;
                }
                sb.Append(tile.Col + "," + tile.Row);
            }
        }

        if (FirstOne) {
            sb.AppendLine();
        }

        FirstOne = false;

        // Positions are written as cell indexes by integer division, so a block part-way between
        // cells is saved at a truncated index.
        foreach (var block in this.Blocks) {
            if (FirstOne) {
                sb.Append("|");
            } else {
                sb.Append("BlockList:");
                FirstOne = true;
            }

            //Block Y values from a real-time game should all be multiples of 47000 by now
            sb.Append((block.XSim / Configuration.BlockSizeSim) + "," + (block.YSim / Configuration.BlockSizeSim) + ","
                + ((block.BlockColor == null) ? "-1" : block.BlockColor.ColorIndex.ToString()) + "," + ((int)block.Direction) + ","
                + ((int)block.Special) + "," + Configuration.WriteBool(block.IsDirectionLocked) + "," + Configuration.WriteBool(block.IsBoardedUp)
                );
        }

        if (FirstOne) {
            sb.AppendLine();
        }

        bool First = true;

        // Objectives are written only when they have any; otherwise LoadFromLines keeps the empty
        // defaults.
        if (this.SpecialWinObjective.HasObjectives) {
            sb.Append("SpecialWinObjective:");
            this.SpecialWinObjective.SerializeToStringBuilder(sb);
            sb.AppendLine();
        }
        if (this.SpecialLossObjective.HasObjectives) {
            sb.Append("SpecialLossObjective:");
            this.SpecialLossObjective.SerializeToStringBuilder(sb);
            sb.AppendLine();
        }

        if (this.AllowedSpecialBlocksFull != null && this.AllowedSpecialBlocksFull.Count > 0) {
            sb.Append("AllowedSpecialBlocks:");
            for (int i = 0; i < this.AllowedSpecialBlocksFull.Count; i++) {
                if (i > 0) sb.Append(",");
                sb.Append(((int)this.AllowedSpecialBlocksFull[i].Type).ToString());
            }
            sb.AppendLine();
        }

        if (this.NumberOfDistinctColors != BlockColor.STANDARD_COLOR_COUNT) {
            sb.Append("NumberOfDistinctColors:").AppendLine(this.NumberOfDistinctColors.ToString());
        }

        // Index 0 is skipped on save and stays 0 after a load; every other entry is written, zeros
        // included.
        if (this.SpecialBlockTypeFrequencies != null) {
            First = true;
            // Begin at index 1 because None is always 0
            for (int i = 1; i < this.SpecialBlockTypeFrequencies.Length; i++) {
                if (First) {
                    sb.Append("SpecialBlockTypeFrequencies:");
                    First = false;
                } else {
                    sb.Append("|");
                }
                sb.Append(i.ToString()).Append(";").Append(this.SpecialBlockTypeFrequencies[i].ToString());
            }
            if (!First) sb.AppendLine();
        }

        // All color entries are written, including index 0 and zeros.
        if (this.ColorFrequencies != null) {
            First = true;
            for (int i = 0; i < this.ColorFrequencies.Length; i++) {
                if (First) {
                    sb.Append("ColorFrequencies:");
                    First = false;
                } else {
                    sb.Append("|");
                }
                sb.Append(i.ToString()).Append(";").Append(this.ColorFrequencies[i].ToString());
            }
            if (!First) sb.AppendLine();
        }

        if (CustomDifficulty_StartingFreeRows != -1) {
            sb.Append("CustomDifficulty_StartingFreeRows:").AppendLine(CustomDifficulty_StartingFreeRows.ToString());
        }
        if (CustomDifficulty_MaxFreeRows != -1) {
            sb.Append("CustomDifficulty_MaxFreeRows:").AppendLine(CustomDifficulty_MaxFreeRows.ToString());
        }
        if (CustomDifficulty_BlockInterval != -1) {
            sb.Append("CustomDifficulty_BlockInterval:").AppendLine(CustomDifficulty_BlockInterval.ToString());
        }
        if (CustomDifficulty_AutoDisappearAfter != -1) {
            sb.Append("CustomDifficulty_AutoDisappearAfter:").AppendLine(CustomDifficulty_AutoDisappearAfter.ToString());
        }

        // The scoreboard is compressed on its own and then again with the rest of the text;
        // LoadFromLines undoes the outer layer through the CompressedData line and the inner one
        // in the RankedScoreboard case.
        bool AnythingCompressableAdded = false;
        if (RankedScoreboard != string.Empty) {
            sb.Append("RankedScoreboard:").AppendLine(Compressor.CompressStringBZip(RankedScoreboard));
            AnythingCompressableAdded = true;
        }
        if (AnythingCompressableAdded) {
            string CompressedString = Compressor.CompressStringBZip(sb.ToString());
            sb = new StringBuilder();
            sb.AppendLine("CompressedData:" + CompressedString);
        }

        return sb;
    }

    /// <summary>
    /// Clamps Width and Height to the configured bounds, derives the simulation and display sizes,
    /// and allocates fresh Tiles and ColumnDireLevels. All previous tiles, walls included, are
    /// discarded, so walls must be set afterward.
    /// </summary>
    public void FinishSizeSet() {
        if (this.Width < Configuration.BoardMinWidth)
            this.Width = Configuration.BoardMinWidth;

        if (this.Width > Configuration.BoardMaxWidth)
            this.Width = Configuration.BoardMaxWidth;

        if (this.Height < Configuration.BoardMinHeight)
            this.Height = Configuration.BoardMinHeight;

        if (this.Height > Configuration.BoardMaxHeight)
            this.Height = Configuration.BoardMaxHeight;

        this.SimPixelWidth = Configuration.BlockSizeSim * this.Width;
        this.SimPixelHeight = Configuration.BlockSizeSim * this.Height;
        this.BaseDisplayPixelWidth = Configuration.BlockSizeDisp * this.Width;
        this.BaseDisplayPixelHeight = Configuration.BlockSizeDisp * this.Height;
        this.EffectiveDisplayPixelWidth = BaseDisplayPixelWidth;
        this.EffectiveDisplayPixelHeight = BaseDisplayPixelHeight;

        this.Tiles = new GameBoardTile[this.Width, this.Height];
        this.ColumnDireLevels = new byte[this.Width];
        for (var i = 0; i < this.Width; i++) {
            for (var k = 0; k < this.Height; k++) {
                this.Tiles[i, k] = new GameBoardTile(this, i, k);
            }
            this.ColumnDireLevels[i] = 5;
        }
    }

    /// <summary>
    /// Turns a loaded board into a playable one and runs only once. Order: capture the board text,
    /// seed the generators, set mode flags and objective text, lift blocks sitting below the board,
    /// replace RandomBlock placeholders, fill the starting rows outside Puzzle, settle blocks, find
    /// the next level, remove placeholders, then seed again. The second seeding resets both
    /// generators to the same start however many draws setup used, so play from a given seed always
    /// begins alike.
    /// </summary>
    public void FinishLoad(int NextStartingRandomSeed) {
        if (this.hasFinishedLoad) return;
        this.hasFinishedLoad = true;

        // Captured before any setup changes, so it holds the board exactly as loaded.
        StringBuilder Builder = SaveToStringBuilder();
        LastPreFinishLoadStateString = Builder.ToString();

        InitializeBoardSpecificRandoms(NextStartingRandomSeed);

        // Tutorial status depends only on these folder names appearing in BoardPath.
        IsTutorialLevel = this.BoardPath.Contains("_Advanced Tutorials") || this.BoardPath.Contains("_Basic Tutorials")
            || this.BoardPath.Contains("_Special Block Tutorials");

        // Endurance always gets SpeedUp, and both versus modes here run without a timer.
        switch (this.PlayerRelationship) {
            case PlayerRelationship.VSEndurance:
                if (!this.GameStyles.Contains(GameStyle.SpeedUp)) this.GameStyles.Add(GameStyle.SpeedUp);
                this.TimeLimit = -1; //irrelevant
                break;
            case PlayerRelationship.VSRace:
                this.TimeLimit = -1; //irrelevant
                break;
        }

        //These must all be in SpecialGameStyles, because we shouldn't be applying these to any previously saved uploaded games
        if (!SkipObjectivesFromGameStyles && this.GameStyles.Contains(GameStyle.Solitaire)) {
            bool AlreadyHaveDropObjective = false;

            // Use this approach, because we don't want blocks dropped to display if the player doesn't need to be keeping track of it for the win condition
            IEnumerable<LevelObjective> Objectives;

            Objectives = this.SpecialWinObjective.GetObjectives();
            foreach (var Objective in Objectives) {
                if (Objective.ObjectiveType == LevelObjectiveType.X_BLOCKS_DROPPED) {
                    AlreadyHaveDropObjective = true;
                    break;
                }
            }
            // A Solitaire win then needs (ActionDifficulty + 1) * 100 drops; difficulty 2 gives
            // 300.
            if (!AlreadyHaveDropObjective) {
                this.SpecialWinObjective.AddObjective(new BlockDropCountObjective((this.ActionDifficulty + 1) * 100));
            }
        }

        // These lines only add localized condition text to the collections' extraDisplayStrings.
        if (!this.GameStyles.Contains(GameStyle.Zen) && !GameStyles.Contains(GameStyle.Puzzle)) {
            this.SpecialLossObjective.extraDisplayStrings.Add(Language.Current.GetValue("OBJ_BLOCK_LANDS_ABOVE"));
        }
        if (this.MoveLimit > 0) {
            this.SpecialLossObjective.extraDisplayStrings.Add(Language.Current.GetValue("OBJ_MOVE_LIMIT") + this.MoveLimit);
        }
        if (this.GameStyles.Contains(GameStyle.LimitedStreams)) {
            this.SpecialLossObjective.extraDisplayStrings.Add(Language.Current.GetValue("OBJ_NO_MORE_STREAM_CREDITS"));
        }
        switch (this.PlayerRelationship) {
            case PlayerRelationship.VSFreeform:
            case PlayerRelationship.VSEndurance:
                this.SpecialWinObjective.extraDisplayStrings.Add(Language.Current.GetValue("OBJ_VERSUS_GENERAL"));
                break;
            case PlayerRelationship.VSRace:
                // The race goal text ends with VSRace_ScoreTarget formatted with thousands
                // separators.
                this.SpecialWinObjective.extraDisplayStrings.Add(Language.Current.GetValue("OBJ_VERSUS_RACE")
                    + (this.ActionDifficultyData == null ? string.Empty : this.ActionDifficultyData.VSRace_ScoreTarget.ToString("#,##0")));
                break;
        }
        if (this.GameStyles.Contains(GameStyle.Puzzle) && !this.SpecialWinObjective.HasObjectives) {
            this.SpecialWinObjective.extraDisplayStrings.Add(Language.Current.GetValue("OBJ_CLEAR_PUZZLE"));
        }
        // With win goals, or in a puzzle, running out of time is shown as a loss; otherwise
        // lasting until the timer ends is shown as the win.
        if (this.TimeLimit > 0) {
            if (this.SpecialWinObjective.HasObjectives || this.GameStyles.Contains(GameStyle.Puzzle)) {
                this.SpecialLossObjective.extraDisplayStrings.Add(Language.Current.GetValue("OBJ_TIMER_EXPIRED"));
            } else {
                this.SpecialWinObjective.extraDisplayStrings.Add(Language.Current.GetValue("OBJ_TIMER_EXPIRED"));
            }
        }

        // Puzzles ignore handicaps, so BoardScore stores gains unscaled.
        if (GameStyles.Contains(GameStyle.Puzzle)) {
            HandicapPositiveMultiplier = Mat.Zero;
            HandicapNegativeMultiplier = Mat.Zero;
            HandicapPercent = 0;
        }

        int BlockYOverflow = 0;

        int highestY = 0;
        foreach (var B in this.Blocks) {
            if (B.YSim > highestY) {
                highestY = B.YSim;
            }
            B.SkipsFormation = true;
        }
        // Lifts every block when the lowest one sits below the board: on a 12-row board, a block
        // at row 13 gives an overflow of 13 - 12 + 1 = 2 rows, so everything moves up 2 and that
        // block lands in row 11.
        BlockYOverflow = highestY - this.SimPixelHeight + Configuration.BlockSizeSim;
        if (BlockYOverflow > 0) {
            foreach (var B in this.Blocks) {
                B.SetY(B.YSim - BlockYOverflow, true);
            }
        }

        // Adjacencies are recomputed after the lift and again after placeholders are replaced,
        // since both change which blocks sit next to each other.
        foreach (var tile in this.Tiles) {
            tile.RecalculateAdjacencies();
        }

        // RandomBlock placeholders are collected first because replacing them changes Blocks. Each
        // becomes a random block for its column, drawn from the bottom-row list on the last row.
        // The new block takes over the placeholder's tile when that tile is claimed, is moved to
        // the placeholder's row, and is removed again if another block already has the same
        // position.
        bool DoesntFit;
        List<Block> ChangedBlocks = new List<Block>();
        foreach (var block in this.Blocks) {
            if (block.Special == SpecialBlockType.RandomBlock) {
                ChangedBlocks.Add(block);
            }
        }
        Block NewBlock;
        int BlockColumn;
        int BlockRow;
        bool HardLanding;
        GameBoardTile claimedTile;
        foreach (var block in ChangedBlocks) {
            BlockColumn = block.Column;
            BlockRow = block.Row;
            HardLanding = block.Row == this.Height - 1;
            NewBlock = this.CreateRandomBlockInColumn(BlockColumn, null, true, HardLanding, false, HardLanding ? this.AllowedSpecialBlocksForStartForBottomRow : this.AllowedSpecialBlocksForStart
                );
            if (NewBlock != null) {
                claimedTile = block.ClaimedTile;
                if (claimedTile != null && claimedTile.ClaimedBlock != null) {
                    
                    claimedTile.ClaimedBlock.Remove(true);
                    NewBlock.ClaimedTile = claimedTile;
                    claimedTile.ClaimedBlock = NewBlock;
                } else {
                    block.Remove(true);
                }

                // CreateRandomBlockInColumn places blocks above the column; a result above the
                // board's bottom edge is moved to the intended row.
                if (NewBlock.YSim < this.SimPixelHeight) {
                    NewBlock.SetY(BlockRow * Configuration.BlockSizeSim, true);
                }

                // Avoid overlaps
                DoesntFit = false;
                foreach (var OldB in this.Blocks) {
                    if (OldB.XSim == NewBlock.XSim && OldB.YSim == NewBlock.YSim) {
                        DoesntFit = true;
                        break;
                    }
                }
                if (DoesntFit) {
                    NewBlock.Remove(true);
                } else {
                    this.AddBlock(NewBlock, false, false);
                }
            }
        }

        foreach (var tile in this.Tiles) {
            tile.RecalculateAdjacencies();
        }

        // Starting fill, skipped for puzzles: each empty non-wall cell from StartingFreeRows down
        // is offered a random block. Above the highest loaded block, a cell is skipped when
        // Random.Next(0, 80) is below 10, one cell in eight. Zen fills from row 0 with no gaps.
        if (!this.GameStyles.Contains(GameStyle.Puzzle)) {
            Block ChosenBlock;
            int startingFreeRows = this.ActionDifficultyData.StartingFreeRows;
            bool randomizeBlockRows = true;
            if (this.GameStyles.Contains(GameStyle.Zen)) {
                startingFreeRows = 0;
                randomizeBlockRows = false;
            }
            // Starts at the bottom row and drops to the smallest row any loaded block is on.
            int highestBlockRow = Height - 1;
            foreach (var block in this.Blocks) {
                if (block.Row < highestBlockRow) {
                    highestBlockRow = block.Row;
                }
            }

            bool DoesntFit2;
            for (int i = startingFreeRows; i < this.Height; i++) {
                if (i < 0) continue;
                HardLanding = i == this.Height - 1;
                for (int j = 0; j < this.Width; j++) {
                    if (this.Tiles[j, i].IsWall || this.Tiles[j, i].ClaimedBlock != null) continue;
                    if (randomizeBlockRows && i < highestBlockRow) {
                        if (this.Random.Next(0, 80) < 10) continue;
                    }
                    ChosenBlock = this.CreateRandomBlockInColumn(j, null, true, HardLanding, false, HardLanding ? this.AllowedSpecialBlocksForStartForBottomRow : this.AllowedSpecialBlocksForStart
                    );
                    if (ChosenBlock != null) {
                        if (ChosenBlock.YSim < this.SimPixelHeight) {
                            ChosenBlock.SetY(i * Configuration.BlockSizeSim, true);
                        }
                        // Avoid overlaps
                        DoesntFit2 = false;
                        foreach (var OldB in this.Blocks) {
                            if (OldB.XSim == ChosenBlock.XSim && OldB.YSim == ChosenBlock.YSim) {
                                DoesntFit2 = true;
                                break;
                            }
                        }
                        if (DoesntFit2) {
                            ChosenBlock.Remove(true);
                        } else {
                            this.AddBlock(ChosenBlock, false, false);
                        }
                    }
                }
            }
        }

        // Settles the board before play by running block motion.
        MoveAllBlocksAtLoad();

        // The next level is the entry after this file in the folder's display order; the last
        // level leaves NextBoardPath empty. LevelFolderName must be a key of LevelSetDictionary
        // whenever a path is set.
        this.IsHintsMode = Game.Instance.GameSettings.DefaultToHintsMode;
        if (this.BoardPath != string.Empty) {
            GameLevelSet Folder = GameLevelSet.LevelSetDictionary[this.LevelFolderName];
            bool FoundIt = false;
            foreach (var Level in Folder.levelDisplayNamesForDisplay) {
                if (FoundIt) {
                    this.NextBoardPath = Folder.levelDisplayNamesToFilenameMapping[Level];
                    break;
                }
                if (Folder.levelDisplayNamesToFilenameMapping[Level] == this.FileName) {
                    FoundIt = true;
                }
            }
        }
        //Destroy Random blocks and Empty Blocks
        Block RemovalBlock;
        for (int i = 0; i < this.Blocks.Count; i++) {
            // The loop steps i back after each removal, as it expects Remove to take the block out
            // of Blocks and shift the next block into index i.
            RemovalBlock = this.Blocks[i];
            if (RemovalBlock.Special == SpecialBlockType.EmptyBlock
                || RemovalBlock.Special == SpecialBlockType.RandomBlock) {
                RemovalBlock.Remove(true);
                i--;
            }
        }

        InitializeBoardSpecificRandoms(NextStartingRandomSeed);
    }
    /// <summary>
    /// Runs 200 motion passes over every block, removing after each pass any block whose
    /// DyingCountRemaining reached 0, so the blocks come to rest before the first cycle.
    /// </summary>
    private void MoveAllBlocksAtLoad() {
        for (int i = 0; i < 200; i++) {
            this.blocksToBeRemoved.Clear();

            // Normal block motions
            foreach (Block B in this.Blocks) {
                if (GameStyles.Contains(GameStyle.Puzzle)) {
                    B.Move(false, true);
                } else {
                    B.Move(false, true);
                }
                if (B.DyingCountRemaining == 0) {
                    this.blocksToBeRemoved.Add(B);
                }
            }
            foreach (Block B in this.blocksToBeRemoved) {
                B.Remove(true);
            }
            this.blocksToBeRemoved.Clear();
        }
    }

    /// <summary>
    /// Scratch per-color tallies for CheckIfCanBeWon, one slot per color index.
    /// </summary>
    int[] colorCounts = new int[9];
    /// <summary>
    /// Takes a block from the pool for Column and places it above whatever the column holds, or
    /// returns null if nothing was chosen. With either frequency table set it picks by weight and
    /// ignores Color and AllowedSpecialBlocks; otherwise it rolls for stone under SunAndMoon or for
    /// an allowed special, and else makes a plain colored block. The IsForInitial flags limit
    /// specials to those allowed at start, on the bottom row or under water.
    /// </summary>
    public Block CreateRandomBlockInColumn(int Column, BlockColor Color, bool IsForInitialCreation, bool IsForInitialBottomRow, bool IsForInitialUnderWater,
        List<SpecialBlockGroupData> AllowedSpecialBlocks
        ) {
        SpecialBlockGroupData SpecialData = null;
        SpecialBlockType SpecificType = SpecialBlockType.None;
        bool IsNonSpecialType = true;
        Block retVal = null;

        if (this.SpecialBlockTypeFrequencies != null || this.ColorFrequencies != null) {
            BlockColor ChosenColor = null;
            bool IsNonSpecialColumn = Column == this.NonSpecialColumn;
            int ColorFrequencyTotal = 0;
            int SpecialFrequencyTotal = 0;
            if (this.ColorFrequencies != null) {
                for (int i = 0; i < this.ColorFrequencies.Length; i++) {
                    ColorFrequencyTotal += this.ColorFrequencies[i];
                }
            }
            // The special total includes only types that pass the same filters as the pick loop
            // below, so the roll's range matches what can be chosen.
            if (this.SpecialBlockTypeFrequencies != null) {
                // Start at 1 because NONE is always 0
                for (int i = 1; i < this.SpecialBlockTypeFrequencies.Length; i++) {
                    SpecialData = SpecialBlockGroupData.GetGroupDataForType((SpecialBlockType)i);
                    if (SpecialData == null) continue;
                    if (IsForInitialCreation) {
                        if (!SpecialData.CanBePlacedAtStart) continue;
                        if (IsForInitialBottomRow && !SpecialData.CanBePlacedAtStartOnBottomRow) continue;
                        if (IsForInitialUnderWater && !SpecialData.CanBeSeededUnderWater) continue;
                    }
                    if (IsNonSpecialColumn && !SpecialData.CanBeInNonSpecialColumn) continue;
                    SpecialFrequencyTotal += this.SpecialBlockTypeFrequencies[i];
                }
            }
            int GrandTotal = ColorFrequencyTotal + SpecialFrequencyTotal;
            // With colors 1 and 2 at 150 each and Glass at 100, GrandTotal is 400; a roll of 170
            // passes color 1 (running total 150) and stops at color 2 (300), while 350 falls
            // through to Glass if Glass passes the filters.
            int Number = this.RandomForGeneratingBlocks.Next(0, GrandTotal);
            int RollingTotal = 0;
            int Frequency;
            bool ChosenIt = false;
            if (this.ColorFrequencies != null) {
                for (int i = 0; i < 9; i++) {
                    Frequency = this.ColorFrequencies[i];
                    RollingTotal += Frequency;
                    if (Number < RollingTotal) {
                        ChosenIt = true;
                        ChosenColor = BlockColor.AllColors[i];
                        break;
                    }
                }
            }
            if (!ChosenIt && this.SpecialBlockTypeFrequencies != null) {
                // Start at 1 because NONE is always 0
                for (SpecialBlockType i = SpecialBlockType.Glass; i < SpecialBlockType.Length; i++) {
                    Frequency = this.SpecialBlockTypeFrequencies[(int)i];
                    if (Frequency <= 0) continue;
                    SpecialData = SpecialBlockGroupData.GetGroupDataForType(i);
                    if (SpecialData == null) continue;
                    if (IsForInitialCreation) {
                        if (!SpecialData.CanBePlacedAtStart) continue;
                        if (IsForInitialBottomRow && !SpecialData.CanBePlacedAtStartOnBottomRow) continue;
                        if (IsForInitialUnderWater && !SpecialData.CanBeSeededUnderWater) continue;
                    }
                    if (!SpecialData.CanBeInNonSpecialColumn && IsNonSpecialColumn) continue;
                    RollingTotal += Frequency;
                    if (Number < RollingTotal) {
                        ChosenIt = true;
                        SpecificType = i;
                        IsNonSpecialType = false;
                        break;
                    }
                }
            }
            if (ChosenIt) {
                retVal = Block.GetNextFree(this);
                retVal.SetBlockDesc(SpecificType, ChosenColor);
                if (ChosenColor != null) {
                    // Only colored results get a random direction, drawn from Up up to the Length
                    // sentinel; colorless specials get none here.
                    retVal.SetDirection((BlockDirection)this.Random.Next((int)BlockDirection.Up, (int)BlockDirection.Length));
                }
            }
        } else {
            bool IsNonSpecialColumn = Column == this.NonSpecialColumn;
            // Stone is made when Next(0, 1500) is below SunMoonMode_ChanceForStone, never in the
            // non-special column.
            if (this.GameStyles.Contains(GameStyle.SunAndMoon) && this.RandomForGeneratingBlocks.Next(0, 1500)
                        < this.ActionDifficultyData.SunMoonMode_ChanceForStone && !IsNonSpecialColumn
                        ) {

                SpecialData = SpecialBlockGroupData.Dictionary[SpecialBlockGroup.Stone];
                // Groups with CreateBlockAsNormal still produce a plain colored block; the group
                // matters only through ApplySpecialBlockLogic below.
                IsNonSpecialType = SpecialData.CreateBlockAsNormal;
            } else if (AllowedSpecialBlocks.Count > 0 && this.RandomForGeneratingBlocks.Next(0, this.ChanceForSpecialBlock)
                < 10
                ) {
                // The group is picked uniformly from the allowed list; in the non-special column,
                // a group not allowed there falls back to a plain block.
                SpecialData = AllowedSpecialBlocks[this.RandomForGeneratingBlocks.Next(0, AllowedSpecialBlocks.Count)];
                IsNonSpecialType = SpecialData.CreateBlockAsNormal;
                if (IsNonSpecialColumn) { // BEWARE! NonSpecialColumn
                    if (SpecialData != null && !SpecialData.CanBeInNonSpecialColumn) {
                        SpecialData = null;
                        IsNonSpecialType = true;
                    }
                }
            }
            if (IsNonSpecialType) {
                // Under SunAndMoon the Color argument is replaced: white on the rare roll,
                // otherwise color index 7 or 8. In other modes a given Color is kept, and a null
                // one becomes white on the rare roll or one of the first NumberOfDistinctColors
                // colors starting at index 1.
                if (GameStyles.Contains(GameStyle.SunAndMoon)) {
                    // White blocks have very low chance of appearing as normal blocks
                    Color = Random.Next(0, this.ActionDifficultyData.GetChanceForWhiteBlock(this)) < 10 ?
                        BlockColor.AllColors[0] : BlockColor.AllColors[RandomForGeneratingBlocks.Next(7, 9)];
                } else if (Color == null) {
                    // White blocks have very low chance of appearing as normal blocks
                    Color = Random.Next(0, this.ActionDifficultyData.GetChanceForWhiteBlock(this)) < 10 ?
                        BlockColor.AllColors[0] : BlockColor.AllColors[RandomForGeneratingBlocks.Next(1, 1 + NumberOfDistinctColors)];
                }

                retVal = Block.GetNextFree(this);
                retVal.SetBlockDesc(SpecialBlockType.None, Color);
                retVal.SetDirection((BlockDirection)this.Random.Next((int)BlockDirection.Up, (int)BlockDirection.Length));
            } else {
                // A group with no types produces no block, so the method returns null.
                if (SpecialData.SpecialTypes.Count > 0) {
                    retVal = Block.GetNextFree(this);
                    retVal.SetDirection(BlockDirection.Up);
                    retVal.SetBlockDesc(SpecialData.SpecialTypes[this.RandomForGeneratingBlocks.Next(0,
                        SpecialData.SpecialTypes.Count)], null);
                }
            }
            if (retVal != null && SpecialData != null) {
                this.ApplySpecialBlockLogic(retVal, SpecialData.Type);
            }
        }

        // Set block with as much Y as possible inside the column
        if (retVal != null) {
            // DidOverlap stays false here, so lowestY ends as the smaller of 0 and the topmost
            // YSim among blocks overlapping the column, then one block size higher. An empty
            // column, or one whose blocks are all on the board, places the block at -BlockSizeSim,
            // one cell above the top row; a block already at -BlockSizeSim pushes the new one to
            // twice that height.
            bool DidOverlap = false;
            int lowestY = 0;
            int X = Column * Configuration.BlockSizeSim;
            foreach (Block OldB in this.Blocks) {
                if (OldB.XSim + Configuration.BlockSizeSim <= X ||
                OldB.XSim >= X + Configuration.BlockSizeSim) continue; // Completely outside the column

                if (DidOverlap) {
                    if (lowestY < OldB.BottomSim) {
                        lowestY = OldB.BottomSim;
                    }
                } else {
                    if (lowestY > OldB.YSim) {
                        lowestY = OldB.YSim;
                    }
                }
            }
            if (!DidOverlap) {
                lowestY -= Configuration.BlockSizeSim;
            }
            retVal.SetX(X, true); //No network needed ever because this is pre-fill time
            retVal.SetY(lowestY, true); //No network needed ever because this is pre-fill time
        }
        return retVal;
    }
    /// <summary>
    /// Places a block at the given simulation position with a type drawn uniformly from the group's
    /// SpecialTypes using RandomForGeneratingBlocks, then applies the group's flags. Returns null
    /// when the group has no types.
    /// </summary>
    public Block CreateSpecialBlock(int X, int Y, int Column, SpecialBlockGroup SpecialGroup) {
        SpecialBlockGroupData SpecialData = SpecialBlockGroupData.Dictionary[SpecialGroup];
        Block retVal = null;
        if (SpecialData.SpecialTypes.Count > 0) {
            retVal = Block.GetNextFree(this);
            retVal.SetX(X, true); //No network needed ever because this is pre-fill time
            retVal.SetY(Y, true); //No network needed ever because this is pre-fill time
            retVal.SetDirection(BlockDirection.Up);
            retVal.SetBlockDesc(SpecialData.SpecialTypes[this.RandomForGeneratingBlocks.Next(0,
                SpecialData.SpecialTypes.Count)], null);
        }
        if (retVal != null && SpecialData != null) {
            this.ApplySpecialBlockLogic(retVal, SpecialData.Type);
        }

        return retVal;
    }
    /// <summary>
    /// DirectionLocked and BoardedUp exclude each other: setting one clears the other. Other groups
    /// change nothing.
    /// </summary>
    public void ApplySpecialBlockLogic(Block B, SpecialBlockGroup SpecialGroup) {
        if (B == null) return;

        switch (SpecialGroup) {
            case SpecialBlockGroup.DirectionLocked:
                B.IsDirectionLocked = true;
                B.IsBoardedUp = false;
                break;
            case SpecialBlockGroup.BoardedUp:
                B.IsBoardedUp = true;
                B.IsDirectionLocked = false;
                break;
        }
    }
    /// <summary>
    /// Counts blocks with DyingCountRemaining of 0 or more whose XSim is above X -
    /// BlockSizeSimMinusOne and at most X + BlockSizeSimMinusOne, that is, blocks overlapping the
    /// column.
    /// </summary>
    public int GetBlockDyingCountInColumn(int Column) {
        int X = Column * Configuration.BlockSizeSim;

        int MinX = X - Configuration.BlockSizeSimMinusOne;
        int MaxX = X + Configuration.BlockSizeSimMinusOne;

        int count = 0;

        foreach (var B in Blocks) {
            if (B.XSim > MinX && B.XSim <= MaxX && B.DyingCountRemaining >= 0) count++;
        }

        return count;
    }
    /// <summary>
    /// Shared scratch list, so GetBlockCountInColumn must not be re-entered while it runs.
    /// </summary>
    readonly List<Block> GetBlockCountInColumn_blocksInColumn = new List<Block>();
    /// <summary>
    /// Counts blocks in a column, excluding those at or below SimPixelHeight and, if asked, dying
    /// ones. If a wall-type block is present, only blocks at or above the highest wall stay in the
    /// list, and every row from that wall down counts as filled: on a 12-row board, a wall at row 8
    /// with three blocks above it keeps 4 listed blocks (three plus the wall) and adds 12 - 8 = 4,
    /// giving 8.
    /// </summary>
    public int GetBlockCountInColumn(int Column, bool IncludeDyingBlocks) {
        int X = Column * Configuration.BlockSizeSim;

        int MinX = X - Configuration.BlockSizeSimMinusOne;
        int MaxX = X + Configuration.BlockSizeSimMinusOne;

        bool foundWall = false;
        int highestWallYSim = 0;

        GetBlockCountInColumn_blocksInColumn.Clear();

        foreach (var B in Blocks) {
            if (!IncludeDyingBlocks && B.DyingCountRemaining >= 0) continue;
            if (B.YSim >= SimPixelHeight) continue;
            if (B.XSim > MinX && B.XSim <= MaxX) {
                GetBlockCountInColumn_blocksInColumn.Add(B);
                if (B.Special == SpecialBlockType.WallPassable || B.Special == SpecialBlockType.WallSolid) {
                    if (!foundWall || highestWallYSim > B.YSim) {
                        foundWall = true;
                        highestWallYSim = B.YSim;
                    }
                }
            }
        }

        if (foundWall) {
            for (int i = 0; i < GetBlockCountInColumn_blocksInColumn.Count; i++) {
                if (GetBlockCountInColumn_blocksInColumn[i].YSim > highestWallYSim) {
                    GetBlockCountInColumn_blocksInColumn.RemoveAt(i);
                    i--;
                }
            }
            return GetBlockCountInColumn_blocksInColumn.Count + (this.Height - highestWallYSim / Configuration.BlockSizeSim);
        } else {
            return GetBlockCountInColumn_blocksInColumn.Count;
        }
    }
    /// <summary>
    /// Returns the block with the smallest YSim among those overlapping the column, or null for an
    /// empty column; on a tie the earliest block in Blocks wins.
    /// </summary>
    public Block GetTopBlockInColumn(int Column) {
        int X = Column * Configuration.BlockSizeSim;

        Block retVal = null;

        foreach (var B in Blocks) {
            if (B.XSim + Configuration.BlockSizeSim <= X ||
                B.XSim >= X + Configuration.BlockSizeSim) continue; // Completely outside the column

            if (retVal == null || retVal.YSim > B.YSim) {
                retVal = B;
            }
        }

        return retVal;
    }
    /// <summary>
    /// Among blocks overlapping the cell, returns the one whose vertical and horizontal offsets
    /// from the cell's top-left, each less half a block, sum to the smallest absolute value; the
    /// earliest block wins ties, and null means the cell is empty.
    /// </summary>
    public Block GetPrimaryBlockOnCell(int Row, int Column) {
        int Y = Row * Configuration.BlockSizeSim;
        int X = Column * Configuration.BlockSizeSim;

        const int HALF_SIZE = Configuration.BlockSizeSim / 2;

        Block retVal = null;
        int localDistanceFromCenter = 0;
        int thisBlockDistance;
        foreach (var B in Blocks) {
            if (B.XSim + Configuration.BlockSizeSim <= X ||
                B.XSim >= X + Configuration.BlockSizeSim) continue; // Completely outside the column

            if (B.YSim + Configuration.BlockSizeSim <= Y ||
                B.YSim >= Y + Configuration.BlockSizeSim) continue; // Completely outside the Y

            thisBlockDistance = B.YSim - Y - HALF_SIZE + (B.XSim - X - HALF_SIZE);
            if (thisBlockDistance < 0) {
                thisBlockDistance = -thisBlockDistance;
            }
            if (retVal == null || thisBlockDistance < localDistanceFromCenter) {
                retVal = B;
                localDistanceFromCenter = thisBlockDistance;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Called once per cycle to fill a column when NextBlockCounter runs out; puzzles never add
    /// blocks. Outside Zen and fast-forward, a stream holding a chain of at least its minimum size,
    /// or any dying block, pauses the countdown entirely.
    /// </summary>
    public void CheckForBlockAdd() {
        if (this.GameStyles.Contains(GameStyle.Puzzle)) return;

        //First, a bunch of tests to block adding...
        bool SkipAddForAnimation = false;
        if (this.GameStyles.Contains(GameStyle.Zen)) {
            SkipAddForAnimation = false;
        } else if (!this.IsFastForwarding) {
            foreach (BoardStream S in this.Streams) {
                if (S.Chain != null && S.Chain.BlocksInChainCount >= S.Chain.MinChainSize) {
                    SkipAddForAnimation = true;
                    break;
                }
            }
            foreach (Block b in this.Blocks) {
                if (b.DyingCountRemaining >= 0) {
                    SkipAddForAnimation = true;
                    break;
                }
            }
        }

        if (SkipAddForAnimation) return;

        // Countdown step: 1 normally, 6 when fast-forwarding, 26 in ultra mode, 31 when both flags
        // are set, and tripled under Frenzy (6 becomes 18).
        int Decrease = 1;
        if (this.IsFastForwarding) {
            Decrease += 5;
        }
        if (this.IsUltraFastForwarding) {
            Decrease += 25;
        }
        // On the first call after fast-forward starts or changes mode, the step equals the whole
        // remaining counter, so the next column drops at once.
        if (this.IsFastForwarding || this.IsUltraFastForwarding) {
            if (this.IsFastForwarding != this.wasFastForwarding || this.IsUltraFastForwarding != this.wasUltraFastForwarding) {
                Decrease = this.NextBlockCounter;
            }
        }
        this.wasFastForwarding = this.IsFastForwarding;
        this.wasUltraFastForwarding = this.IsUltraFastForwarding;

        // Solitaire counts down only when the step is above 1, so at normal speed it never gets
        // new blocks.
        if (this.GameStyles.Contains(GameStyle.Solitaire) && Decrease == 1) {
            //Tutorial levels always happen at SLOW speed, which is also default for solitaire
            return;
        }

        if (this.GameStyles.Contains(GameStyle.Frenzy)) {
            Decrease += Decrease + Decrease;
        }

        this.NextBlockCounter -= Decrease;
        if (this.NextBlockCounter > 0) {
            return;
        }

        // The interval is added to the remainder, so any overshoot carries over. Under SpeedUp it
        // is shortened but never below 10: a counter of 0 plus an interval of 100 minus an
        // increase of 95 gives 5, which is raised to 10.
        this.NextBlockCounter += this.ActionDifficultyData.GetBlockInterval(this);
        if (this.BlockFallSpeedIncrease > 0) {
            this.NextBlockCounter -= this.BlockFallSpeedIncrease;
            if (this.NextBlockCounter < 10) {
                this.NextBlockCounter = 10;
            }
        }

        // Columns whose top tile is a wall are skipped, wrapping to column 0 past the right edge.
        if (this.NextBlockAddColumn >= Width) {
            this.NextBlockAddColumn = 0;
        }
        while (Tiles[this.NextBlockAddColumn, 0].IsWall) {
            this.NextBlockAddColumn++;
            if (this.NextBlockAddColumn >= Width) {
                this.NextBlockAddColumn = 0;
            }
        }

        int Count = 0;
        bool randomizeRows = true;

        // The column is filled until it holds Height - MaxFreeRows blocks (8 on a 12-row board
        // with MaxFreeRows 4), counting this call's additions through the growth of Blocks.
        // Outside Zen at least one block is tried even in a full column. Zen fills to Height and
        // resets the counter to 0, so the next call fills the next column.
        int MaximumBlocksInThisColumn = this.Height - this.ActionDifficultyData.MaxFreeRows;
        if (this.GameStyles.Contains(GameStyle.Zen)) {
            MaximumBlocksInThisColumn = Height;
            randomizeRows = false;
            NextBlockCounter = 0;
        }

        BlockColor ChosenColor;
        Block ChosenBlock;

        int BlocksInColumn = this.GetBlockCountInColumn(this.NextBlockAddColumn, true);
        int BlocksInBoard_Pre = this.Blocks.Count;
        while (BlocksInColumn + (this.Blocks.Count - BlocksInBoard_Pre) < MaximumBlocksInThisColumn || (randomizeRows && Count == 0)) {
            ChosenColor = null;
            ChosenBlock = null;
            int Tries = 0;
            // The first 20 non-white draws that match either of the last two colors are rejected;
            // the 21st non-white draw is kept even if it repeats. White is never rejected and is
            // remembered like any other color.
            while (ChosenColor == null) {
                // White blocks have very low chance of appearing as normal blocks
                if (this.Random.Next(0, this.ActionDifficultyData.GetChanceForWhiteBlock(this)) < 10) {
                    ChosenColor = BlockColor.AllColors[0]; // White
                    break;
                } else {
                    ChosenColor = BlockColor.AllColors[this.RandomForGeneratingBlocks.Next(1, 1 + NumberOfDistinctColors)];
                    Tries++;
                    if (Tries > 20) {
                        break; //Infinite loop protection
                    }
                    // Never allow three of the same color in a row
                    if (priorColor1 == ChosenColor || priorColor2 == ChosenColor) {
                        ChosenColor = null;
                    }
                }
            }
            priorColor2 = priorColor1;
            priorColor1 = ChosenColor;
            ChosenBlock = null;
            Tries = 0;
            // Block creation is tried up to 21 times; if every try fails, the fill stops and the
            // column is left as it is.
            while (ChosenBlock == null && Tries++ <= 20) {
                ChosenBlock = this.CreateRandomBlockInColumn(this.NextBlockAddColumn, ChosenColor, false, false, false, this.AllowedSpecialBlocksFull
                );
            }
            if (ChosenBlock == null) break; // No block can be made for this column
            Count++;
            this.AddBlock(ChosenBlock, true, true);
        }
        // The next call moves on to the next usable column.
        this.NextBlockAddColumn++;
        if (this.NextBlockAddColumn >= Width) {
            this.NextBlockAddColumn = 0;
        }
        while (Tiles[this.NextBlockAddColumn, 0].IsWall) {
            this.NextBlockAddColumn++;
            if (this.NextBlockAddColumn >= Width) {
                this.NextBlockAddColumn = 0;
            }
        }
    }

    /// <summary>
    /// True while any plain block, or any special that player actions can destroy, remains;
    /// CheckTimer uses this to tell that a puzzle is cleared.
    /// </summary>
    public bool GetHasRemainingBlocks() {
        foreach (Block B in this.Blocks) {
            if (B.Special == SpecialBlockType.None) return true;

            if (B.SpecialData != null) {
                if (B.SpecialData.CanBeDestroyedByPlayerActions) return true;
            }
        }
        return false;
    }

    int CheckIfCanBeWon_HadOngoingComboThisManyChecksAgo = FRAMES_TO_WAIT_AFTER_COMBO_TO_CHECK;
    /// <summary>
    /// Puzzle check for a board that can no longer be cleared, run only without explicit win
    /// objectives. It waits FRAMES_TO_WAIT_AFTER_COMBO_TO_CHECK calls after the last combo, then
    /// tallies plain blocks by color, counting a block's emitted color too when it differs. The
    /// counter starts at the limit, so the very first check does not wait.
    /// </summary>
    public void CheckIfCanBeWon() {
        if (this.IsGameOver) return;
        if (!this.GameStyles.Contains(GameStyle.Puzzle)) return;
        if (this.SpecialWinObjective.HasObjectives) return; // Ignore if win conditions exist

        if (this.HasOngoingCombo) {
            CheckIfCanBeWon_HadOngoingComboThisManyChecksAgo = 0;
            return;
        }

        if (CheckIfCanBeWon_HadOngoingComboThisManyChecksAgo < FRAMES_TO_WAIT_AFTER_COMBO_TO_CHECK) {
            CheckIfCanBeWon_HadOngoingComboThisManyChecksAgo++;
            return;
        }

        for (int i = 0; i < colorCounts.Length; i++) {
            colorCounts[i] = 0;
        }

        bool HasSomethingLeftOnTheBoard = false;
        bool HasACharredBlock = false;
        // Blocks with special data are not tallied by color; only Charred is noted among them.
        foreach (Block b in this.Blocks) {
            if (b.SpecialData != null) {
                switch (b.SpecialData.Type) {
                    case SpecialBlockType.Charred:
                        HasACharredBlock = true;
                        break;
                }
            } else if (b.BlockColor != null) {
                colorCounts[b.BlockColor.ColorIndex]++;
                if (b.BlockColor.EmitsColorIndex != b.BlockColor.ColorIndex) {
                    colorCounts[b.BlockColor.EmitsColorIndex]++;
                }
            }
        }

        if (!HasSomethingLeftOnTheBoard) {
            int numberOfWhiteBlocks = this.colorCounts[0];
            int count;
            bool HasWiggleRoom = false;
            bool HasLeftover = false;
            // A color counts as wiggle room when its blocks plus all white blocks reach
            // BaseMinChainSize, and as a leftover otherwise: with one white block, a color with a
            // single block is a leftover whenever BaseMinChainSize is above 2.
            for (int i = 1; i < this.colorCounts.Length; i++) {
                count = this.colorCounts[i];
                if (count > 0) {
                    if (count + numberOfWhiteBlocks >= Configuration.BaseMinChainSize) {
                        HasWiggleRoom = true;
                    } else {
                        HasLeftover = true;
                    }
                }
            }
            if (HasWiggleRoom && HasACharredBlock) { //Did you deliberately press BLANK to make one? This negates the win!
                return;
            } else if (HasLeftover) {
                HasSomethingLeftOnTheBoard = true;
            }
        }

        if (HasSomethingLeftOnTheBoard) {
            this.SetGameOver(false);
        }
    }

    /// <summary>
    /// Sends SetGameOver commands to the board host instead of ending the game directly. A loss on
    /// a puzzle board in a non-versus game with several boards goes to this board only; otherwise
    /// every board is told, and in versus games every other board gets the opposite result. Each
    /// command carries the result and whether it applies to all boards.
    /// </summary>
    public void SetGameOver(bool HasWon) {
        bool AppliesToAllBoards = true;
        if (!HasWon && Game.Instance.GameBoards.Count > 1
            && this.PlayerRelationshipData != null && !this.PlayerRelationshipData.IsVs
            && this.GameStyles.Contains(GameStyle.Puzzle)) {
            AppliesToAllBoards = false; // Lone loss in non-vs should always apply to the board only
        }
        if (AppliesToAllBoards) {
            bool IsAVsGame = this.PlayerRelationshipData != null && this.PlayerRelationshipData.IsVs;
            foreach (var otherBoard in Game.Instance.GameBoards) {
                if (otherBoard == this || !IsAVsGame) {
                    GameCommand c = GameCommand.Create(GameCommandType.SetGameOver, -1, otherBoard.BoardIndex, otherBoard.GameSessionIndex);
                    c.FillBool(new bool[] { HasWon, AppliesToAllBoards });
                    NetworkHandling.Instance.SendGameCommandToBoardHost(c);
                } else {
                    //the opponent is the opposite
                    GameCommand c = GameCommand.Create(GameCommandType.SetGameOver, -1, otherBoard.BoardIndex, otherBoard.GameSessionIndex);
                    c.FillBool(new bool[] { !HasWon, AppliesToAllBoards });
                    NetworkHandling.Instance.SendGameCommandToBoardHost(c);
                }
            }
        } else {
            GameCommand c = GameCommand.Create(GameCommandType.SetGameOver, -1, this.BoardIndex, this.GameSessionIndex);
            c.FillBool(new bool[] { HasWon, AppliesToAllBoards });
            NetworkHandling.Instance.SendGameCommandToBoardHost(c);
        }
    }
    /// <summary>
    /// Starts the victory countdown on a win, starts a background shake on a win or on a loss that
    /// is not tutorial-friendly, and opens the game-over popup when the result applies to all
    /// boards or the caller forces it.
    /// </summary>
    public void AfterGameOver(bool AppliesToAllBoards, bool ForceShowAfterGameoverPopup) {
        if (this.IsVictory) this.VictoryCountRemaining = GameLoop.CyclesPerSecond;

        if (this.IsVictory) {
            GameDisplay.Instance.CurrentBackgroundShaker = new Shaker(GameLoop.CyclesPerSecond, 3);
        } else if (!this.HasTutorialFriendlyLoss) {
            GameDisplay.Instance.CurrentBackgroundShaker = new Shaker(GameLoop.CyclesPerSecond, 3);
        }

        if (AppliesToAllBoards || ForceShowAfterGameoverPopup) {
            GameOverPopup.Instance.Show(null, true);
        }
    }

    /// <summary>
    /// Spawns six explosion pieces from one point: fast and slower pairs flying up-left and
    /// up-right, plus a fast pair moving sideways and drifting down. A negative Y change moves
    /// upward, since rows grow downward.
    /// </summary>
    public void ExplodeAtPoint(int LocationCenterXSim, int LocationCenterYSim, BlockColor Color) {
        this.DropStreamExplosionAtPoint(LocationCenterXSim, LocationCenterYSim,
            -Configuration.StreamExplosionFullSpeedSim, -Configuration.StreamExplosionFullSpeedSim, Color);
        this.DropStreamExplosionAtPoint(LocationCenterXSim, LocationCenterYSim,
            Configuration.StreamExplosionFullSpeedSim, -Configuration.StreamExplosionFullSpeedSim, Color);
        this.DropStreamExplosionAtPoint(LocationCenterXSim, LocationCenterYSim,
            -Configuration.StreamExplosionPartSpeedSim, -Configuration.StreamExplosionPartSpeedSim, Color);
        this.DropStreamExplosionAtPoint(LocationCenterXSim, LocationCenterYSim,
            Configuration.StreamExplosionPartSpeedSim, -Configuration.StreamExplosionPartSpeedSim, Color);
        this.DropStreamExplosionAtPoint(LocationCenterXSim, LocationCenterYSim,
            -Configuration.StreamExplosionFullSpeedSim, Configuration.StreamExplosionPartSpeedSim, Color);
        this.DropStreamExplosionAtPoint(LocationCenterXSim, LocationCenterYSim,
            Configuration.StreamExplosionFullSpeedSim, Configuration.StreamExplosionPartSpeedSim, Color);
    }
    /// <summary>
    /// The rotation comes from Configuration.PermanentRandom, not from the board's seeded
    /// generators, so effects never advance the block-generation sequence.
    /// </summary>
    public void DropStreamExplosionAtPoint(int LocationCenterXSim, int LocationCenterYSim, int XChangeSim, int YChangeSim, BlockColor Color) {
        BoardStreamExplosion E = new BoardStreamExplosion(LocationCenterXSim, LocationCenterYSim, this, Color.streamImage, Color.streamImageShader);
        E.XChangeSim = XChangeSim;
        E.YChangeSim = YChangeSim;
        E.RotationDegrees = Configuration.PermanentRandom.Next(0, 360);
        this.StreamExplosions.Add(E);
    }

    /// <summary>
    /// Runs one simulation step and returns true when the rest of the step should go on; it returns
    /// false once the game is over or when no cycle ran. Order: authorization and cycle limits,
    /// cycle advance or sync, mode upkeep, commands due this cycle, the VSRace target, the
    /// game-second clock, then the end conditions.
    /// </summary>
    public bool CheckTimer() {
        if (this.IsGameOver) {
            // A losing board in a non-versus game becomes a winner if any other board has already
            // won, and it shows the popup if the popup was visible or this is a puzzle.
            if (this.PlayerRelationshipData != null && !this.PlayerRelationshipData.IsVs && !this.IsVictory) {
                // Check for Versus immunity
                foreach (GameBoard OtherBoard in Game.Instance.GameBoards) {
                    if (OtherBoard.IsVictory && OtherBoard.IsGameOver) {
                        this.IsVictory = true;
                        bool ShowPopup = GameOverPopup.Instance.IsVisible || this.GameStyles.Contains(GameStyle.Puzzle);
                        GameOverPopup.Instance.IsVisible = false;
                        this.AfterGameOver(true, ShowPopup);
                        break;
                    }
                }
            }
            return false;
        }

        bool MaxAllowsForward = true;
        // Each call spends one authorized cycle when authorization is required; without credit,
        // nothing runs.
        if (this.MustAuthorizeCycleCount > 0) {
            if (this.AuthorizedCycles > 0) {
                this.AuthorizedCycles--;
            } else {
                MaxAllowsForward = false;
            }
        }

        bool DidCycle = false;

        if (MaxAllowsForward) {
            if (this.MaxAllowedCycle < 0 || this.MaxAllowedCycle > this.GameCycle) {
                // Seven cycles run between syncs; the eighth call sends the cycle-end report
                // instead of advancing GameCycle, but still counts as a cycle for the rest of this
                // method. GameCyclesSinceSync is not lowered here, so later calls keep syncing
                // until it is reset.
                if (this.GameCyclesSinceSync < 7) {
                    this.GameCyclesSinceSync++;
                    this.GameCycle++;
                    DidCycle = true;
                } else {
                    SyncAtCycle();
                    DidCycle = true;
                }
            }
        }

        if (!DidCycle) return false;

        // Under SpeedUp, each time SpeedUpMode_SkipCount cycles have passed,
        // BlockFallSpeedIncrease rises by one, shortening later block intervals.
        if (this.GameStyles.Contains(GameStyle.SpeedUp)) {
            this.BlockFallSpeedSkipCount--;
            if (this.BlockFallSpeedSkipCount <= 0) {
                this.BlockFallSpeedIncrease++;
                if (this.ActionDifficultyData != null) {
                    this.BlockFallSpeedSkipCount = this.ActionDifficultyData.SpeedUpMode_SkipCount;
                } else {
                    this.BlockFallSpeedSkipCount = ActionDifficultyData.SpeedUpMode_DefaultSkipCount; //in case the action difficulty data did not get set, which I'm actually not sure how that was possible
                }
            }
        }
        // Credits refill to 11 - ActionDifficulty when used up (8 at difficulty 3, never below 1)
        // and are capped at 20.
        if (this.GameStyles.Contains(GameStyle.LimitedStreams)) {
            if (this.StreamCredits <= 0) {
                this.StreamCredits = 11 - this.ActionDifficulty;
                if (this.StreamCredits < 1) {
                    this.StreamCredits = 1;
                }
            }
            if (this.StreamCredits > 20) { //nobody has that many for now
                this.StreamCredits = 20;
            }
        }

        // Runs every command scheduled for exactly this cycle in queue order, then returns it to
        // the pool. A command for an earlier cycle means the boards have drifted apart, and it
        // throws.
        GameCommand queuedCommand;
        for (int i = 0; i < this.QueuedGameCommands.Count; i++) {
            queuedCommand = this.QueuedGameCommands[i];
            if (queuedCommand.GameCycleToExecute == this.GameCycle) {
                queuedCommand.Execute(this);
                this.QueuedGameCommands.RemoveAt(i);
                GameCommand.Release(queuedCommand);
                this.ExecutedCommandCount++;
                i--;
            } else if (queuedCommand.GameCycleToExecute < this.GameCycle) {
                throw new Exception("Desync: queuedCommand.GameCycleToExecute = " + queuedCommand.GameCycleToExecute
                    + ", this.GameCycle = " + this.GameCycle
                    + ", this.BoardIndex = " + this.BoardIndex);
            }
        }

        // In a race, the first board whose score passes the target wins.
        switch (this.PlayerRelationship) {
            case PlayerRelationship.VSRace:
                if (this.ActionDifficultyData != null
                    && this.BoardScore > this.ActionDifficultyData.VSRace_ScoreTarget) {
                    this.SetGameOver(true);
                }
                break;
        }
        if (this.IsGameOver) return false;

        // GameSecond advances once every GameLoop.CyclesPerSecond cycles; only the current board
        // adds to the total play time.
        ++this.GameSecondCycleCount;
        if (this.GameSecondCycleCount >= GameLoop.CyclesPerSecond) {
            this.GameSecondCycleCount = 0;
            ++this.GameSecond;
            if (Game.Instance.CurrentGameBoard == this) {
                Game.Instance.TotalInGameSeconds++;
            }
        }

        // Having no win objectives counts as met, so an expired timer or a cleared puzzle then
        // ends in a win; DefeatConditionsMet is only acted on together with HasObjectives below.
        bool VictoryConditionsMet = !this.SpecialWinObjective.HasObjectives;
        if (!VictoryConditionsMet) {
            // Puzzles evaluate objectives against this board; other modes use the collection's
            // IsFulfilled.
            if (this.GameStyles.Contains(GameStyle.Puzzle)) {
                VictoryConditionsMet = this.SpecialWinObjective.GetIsFulfilledForBoard(this);
            } else {
                VictoryConditionsMet = this.SpecialWinObjective.IsFulfilled;
            }
        }
        bool DefeatConditionsMet = !this.SpecialLossObjective.HasObjectives;
        if (!DefeatConditionsMet) {
            if (this.GameStyles.Contains(GameStyle.Puzzle)) {
                DefeatConditionsMet = this.SpecialLossObjective.GetIsFulfilledForBoard(this);
            } else {
                DefeatConditionsMet = this.SpecialLossObjective.IsFulfilled;
            }
        }

        // When time runs out, the result follows the win objectives.
        if (this.TimeLimit > 0 && this.GameSecond >= this.TimeLimit && !this.IsGameOver) {
            if (VictoryConditionsMet) {
                this.SetGameOver(true);
            } else {
                this.SetGameOver(false);
            }
        }

        // A puzzle with nothing clearable left wins at once if the win conditions hold; otherwise
        // it loses after more than 60 further checks.
        if (!this.GetHasRemainingBlocks() && this.GameStyles.Contains(GameStyle.Puzzle) && !this.IsGameOver) {
            if (VictoryConditionsMet) {
                this.SetGameOver(true);
            } else {
                this.gameOverSkipCount++;
                if (this.gameOverSkipCount > 60) {
                    this.SetGameOver(false);
                }
            }
        }
        // Once the move limit is reached and no streams are active, any block not holding a tile
        // resets the wait and ends the step early with true, skipping the objective checks below.
        // After more than 60 settled checks the game is lost. gameOverSkipCount is shared with the
        // puzzle check above.
        if (this.MoveLimit > 0 && this.MoveLimit <= this.NumberOfMoves && this.Streams.Count == 0) {
            foreach (Block b in this.Blocks) {
                if (b.ClaimedTile == null) {
                    gameOverSkipCount = 0;
                    return true;
                }
            }
            gameOverSkipCount++;
            if (this.gameOverSkipCount > 60 && !this.IsGameOver) {
                this.SetGameOver(false);
            }
        }
        // Loss objectives are checked first, so a step that meets both ends in a loss.
        if (!this.IsGameOver) {
            if (this.SpecialLossObjective.HasObjectives && DefeatConditionsMet) {
                this.SetGameOver(false);
            } else if (this.SpecialWinObjective.HasObjectives && VictoryConditionsMet) {
                this.SetGameOver(true);
            }
        }

        return true;
    }

    /// <summary>
    /// Registers a block in both BlocksByID and Blocks; a block whose ID is already present
    /// replaces the old dictionary entry. A null block is ignored. The two flags only mark the
    /// block for block-added scoring and for the block-dropped objective.
    /// </summary>
    public void AddBlock(Block B, bool AddToScore, bool CountForBlockDroppedObjective) {
        if (B == null) return;

        this.BlocksByID[B.GameBoardBlockID] = B;

        this.Blocks.Add(B);
        if (CountForBlockDroppedObjective) B.ShouldBeCountedForBlockDropping = true;
        if (AddToScore) B.ShouldBeCountedForBlockAddedScoring = true;
    }
}

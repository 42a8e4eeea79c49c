#pragma warning disable 1591

using System.Collections.Generic;

using ZenmevelDataLayer;
using UnityEngine;

/// <summary>
/// Values 0 to 8 are explicit, so Length is 9 and can size an array with one slot per alignment.
/// </summary>
public enum Alignment
{
    Center = 0,
    N = 1,
    S = 2,
    E = 3,
    W = 4,
    NE = 5,
    NW = 6,
    SE = 7,
    SW = 8,
    Length
}

/// <summary>
/// Nine explicit values from 0, with Length 9, as in Alignment. The two enums share numbers but not
/// meanings (1 is N there and Left here), so casting one to the other does not map a direction to
/// the matching direction.
/// </summary>
public enum AnchorLocation
{
    Center = 0,
    Left = 1,
    Right = 2,
    Up = 3,
    Down = 4,
    UpLeft = 5,
    UpRight = 6,
    DownLeft = 7,
    DownRight = 8,
    Length
}

/// <summary>
/// Callback signatures for the generic controls; the generic ones take the control's item type, so
/// one signature serves any kind of list item.
/// </summary>
public delegate void ZenmevelButtonClickDelegate();

public delegate void ZenmevelButtonSetItemClicked<ItemType>(ItemType ClickedItem);

public delegate void ZenmevelButtonSetItemMouseoverDelegate<ItemType>(ItemType Item);

public delegate GUIContent ZenmevelButtonSetItemToGUIContentDelegate<ItemType>(ItemType Item);

public delegate void ZenmevelControlMouseoverDelegate();

public delegate GUIStyle ZenmevelGetGUIStyleForItemDelegate<ItemType>(ItemType Item);

public delegate string ZenmevelHorizontalSliderItemDelegate<ItemType>(ItemType Item);

public delegate void ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType>(ItemType NewSelection);

/// <summary>
/// The callback receives the requesting textbox, so one method can serve several textboxes.
/// </summary>
public delegate int ZenmevelIntegerForTextboxDelegate(ZenmevelTextbox Requestor);

public delegate void ZenmevelItemMouseoverDelegate<ItemType>(ItemType Item);

public delegate GUIContent ZenmevelItemToGUIContentDelegate<ItemType>(ItemType Item);

public delegate void ZenmevelMultiSelectionChangedDelegate<ItemType>(IEnumerable<ItemType> NewSelection);

/// <summary>
/// TextboxInputPopup uses the result: true closes the popup after OK, while false keeps it open
/// with the typed text still in place.
/// </summary>
public delegate bool ZenmevelProcessStringInputDelegate(string Input);

public delegate object ZenmevelSingleSelectItemDelegate<ItemType>(ItemType Item);

public delegate void ZenmevelSingleSelectItemMouseoverDelegate<ItemType>(ItemType Item);

public delegate void ZenmevelSingleSelectSelectionChangedDelegate<ItemType>(ItemType NewSelection);

public enum ZenmevelTextboxValidationType
{
    NONE = 0,
    INTEGER = 1,
}

public delegate bool ZenmevelToggleChangedDelegate(bool NewValue);

/// <summary>
/// Numbered by position, as the trailing comments record, so inserting a member in the middle
/// shifts every later value; Length is 14.
/// </summary>
public enum BlockClearingMethod
{
    Chain, //0
    ColorReaction, //1
    Eater, //2
    FallThrough, //3
    LineClearReaction, //4
    Evaporation, //5
    AdjacentChain, //6
    DeCharring, //7
    BreakFromFall, //8
    ItemUse, //9
    Water, //10
    EaterAteBadThing, //11
    Crystalliziation, //12
    AboveBoardInZen, //13

    Length
}

/// <summary>
/// Numbering starts at Up = 1, so Right is 4, LeftRight is 6 and Length is 7, one more than the
/// count of directions; the value 0 has no name.
/// </summary>
public enum BlockDirection
{
    Up = 1,
    Down,
    Left,
    Right,
    UpDown,
    LeftRight,

    Length
}

public enum BlockMatchType
{
    NoMatch = 0,
    StreamRedirectMatch = 1,
    NonRedirectingMatch = 2,
    FullMatch = 3
}

public enum CheckResult
{
    Continue = 0, // Continue looping
    Break, // Break gracefully
    Match
}

public enum ClickType
{
    Left = 0,
    Right,
    Middle,
    Unrecognized
}

public enum FontType
{
    LightNormal = 0,
    LightSmall,
    BlackSemiSmall,
    BlackSmall,
    BlackNormal,
    BlackBig,
    BlackHuge,
    BlackMedium,
    BlackTiny
}

/// <summary>
/// Stored as ushort, so every value must fit in 16 bits; None is 0, and Length is 13, one past
/// SpeedUp.
/// </summary>
public enum GameCommandType : ushort
{
    None = 0,

    GarbageDrops, //1
    BlockChangedDirection, //2
    BlockEmission, //3
    Unused2, //4
    VaporizeByColor, //5
    Unused1, //6
    SetFastForwards, //7
    SetGameOver, //8
    Unused4, //9
    Unused3, //10
    ClaimVictoryOrDefeat, //11
    SpeedUp, //12

    Length
}

public enum DrawDarkType
{
    NotDark = 0,
    HalfDark,
    FullDark
}

public enum DrawFrom
{
    UpperLeftScreen = 0,
    CenterScreen
}

public enum DrawScaleType
{
    CenteredFromLeftWithEffectivePositioning = 0,
    CenteredFromLeftWithoutEffectivePositioning,
    PossiblyScaled
}

/// <summary>
/// Every value is explicit and starts at 1, so reordering or removing a member does not renumber
/// the rest; Length is 21, and 0 has no name.
/// </summary>
public enum GameStyle
{
    Puzzle = 1,
    Zen = 2,
    Unused1 = 3,
    Frenzy = 4,
    Graviton = 5,
    SunAndMoon = 6,
    Unused8 = 7,
    Unused11 = 8,
    Trampoline = 9,
    Unused10 = 10,
    Unused3 = 11,
    Unused2 = 12,
    Unused4 = 13,
    LimitedStreams = 14,
    Unused9 = 15,
    Solitaire = 16,
    SpeedUp = 17,
    Shuffle = 18,
    Unused5 = 19,
    Unused6 = 20,
    Length
}

/// <summary>
/// None is 0 and Escape is 1, so the real bindings run from 1 to 54 and Length is 55.
/// Settings_KeyBindings stores each binding at index kb - 1 and builds localization keys from the
/// member name, so renaming a member changes the text it looks up.
/// </summary>
public enum KeyBind
{
    None = 0,

    Escape = 1,
    LeftClickActsAsRightClick_UKB1,
    Debug,
    SpeedUpBlocks,
    SimSpeedPlus,
    SimSpeedMinus,
    HintsModeToggle,
    DebugMustAuthCyclesIncrement,
    DebugAuthCycles,
    SecondaryBlockDrag,
    SecondaryBlockReverseDrag,
    SecondaryBlockEmit,
    SecondaryCursorMoveUp,
    SecondaryCursorMoveDown,
    SecondaryCursorMoveLeft,
    SecondaryCursorMoveRight,
    AdventureMapMoveLeft,
    AdventureMapMoveRight,
    Control,
    SecondaryManuallyMarkBlock,
    SecondaryClearMarks,
    SecondaryManuallyMarkBlock_2,
    SecondaryManuallyMarkBlock_3,
    SecondaryGoBackToLastMark_1,
    SecondaryGoBackToLastMark_2,
    SecondaryGoBackToLastMark_3,
    SecondarySetDirectionUp,
    SecondarySetDirectionDown,
    SecondarySetDirectionLeft,
    SecondarySetDirectionRight,
    MouseManuallyMarkBlock_4,
    SecondaryGoBackToLastMark_4,
    TertiarySpeedUpBlocks,
    TertiaryBlockDrag,
    TertiaryBlockReverseDrag,
    TertiaryBlockEmit,
    TertiaryCursorMoveUp,
    TertiaryCursorMoveDown,
    TertiaryCursorMoveLeft,
    TertiaryCursorMoveRight,
    TertiaryManuallyMarkBlock,
    TertiaryClearMarks,
    TertiaryManuallyMarkBlock_2,
    TertiaryManuallyMarkBlock_3,
    TertiaryGoBackToLastMark_1,
    TertiaryGoBackToLastMark_2,
    TertiaryGoBackToLastMark_3,
    TertiarySetDirectionUp,
    TertiarySetDirectionDown,
    TertiarySetDirectionLeft,
    TertiarySetDirectionRight,
    TertiaryGoBackToLastMark_4,

    SecondaryMakeSpeedUpBlocksUltraFast,
    TertiaryMakeSpeedUpBlocksUltraFast,

    Length
}

/// <summary>
/// Lists five binding sources; the key bindings window edits four of them: keyboard, both modifiers
/// and mouse.
/// </summary>
public enum KeyBindMappingType
{
    None = 0,
    Keyboard,
    KeyboardModifier1,
    KeyboardModifier2,
    Mouse,
    Joystick
}

/// <summary>
/// Explicit values 0 to 20, so Length is 21.
/// </summary>
public enum LevelObjectiveType
{
    COLLECTION = 0,
    BLOCK_CLEAR_COUNT = 1,
    SPECIFIC_COLOR_BLOCK_CLEAR_COUNT = 2,
    SPECIFIC_SPECIAL_BLOCK_CLEAR_COUNT = 3,
    SCORE = 4,
    X_CHAINS_OF_GTE_Y_BLOCKS = 5,
    X_COMBOS_OF_GTE_Y_BLOCKS = 6,
    X_COMBOS_OF_GTE_Y_CHAINS = 7,
    X_COMBOS_OF_GTE_Y_DEPTH = 8,
    X_BLOCKS_DROPPED = 9,
    ALL_BLOCKS_CLEARED = 10,
    ALL_BLOCKS_OF_COLOR_CLEARED = 11,
    ALL_BLOCKS_OF_SPECIAL_TYPE_CLEARED = 12,
    X_DISTINCT_LINE_CLEARS_OF_GTE_Y_SIMULTANEOUS_LINES = 13,
    X_LINE_CLEARS = 14,
    ALL_COLUMNS_OF_X_HEIGHT = 15,
    SPECIAL_BLOCK_GROUP_CLEAR_COUNT = 16,
    X_BLOCKS_OF_SPECIAL_GROUP_REMAINING = 17,
    UNUSED2 = 18,
    UNCHAR_COUNT = 19,
    UNUSED1 = 20,
    Length
}

public enum NetworkDisonnectionPopupType
{
    WeDisonnectedIntentionally = 0,
    ConnectionLostFromServer,
    LostClient,
    SilentIntentionalDisconnection
}

/// <summary>
/// Starts at 1, so Length is 6 while only five relationships are named.
/// </summary>
public enum PlayerRelationship
{
    Normal = 1,
    VSFreeform,
    VSEndurance,
    CoOpBlockVaporizer,
    VSRace,
    Length
}

public enum PlayerResetType
{
    JustBoardData = 0,
    Full
}

public enum RunStatus
{
    GameStart = 0,
    Running,
    Paused
}

/// <summary>
/// None is 0 and counts as a value, so Length is 5.
/// </summary>
public enum ScrollingDirection
{
    None = 0,
    Up,
    Down,
    Left,
    Right,

    Length
}

public enum ShaderType
{
    Invalid = 0,
    Normal,
    Additive,
    PartialBlend,
    Multiplicative,
    InverseAdditive,
    AdditiveDouble,
    Experimental
}

/// <summary>
/// NONE is -1, below Glass = 0, so Length is 40, the count of groups not including NONE. The
/// numbers are offset from SpecialBlockType (Glass is 0 here and 1 there; Metal is 13 here and 16
/// there), so casting one enum to the other does not keep the name.
/// </summary>
public enum SpecialBlockGroup
{
    NONE = -1,
    Glass = 0, //0
    Stone, //1
    Plastic, //2
    Tinder, //3
    Unused3, //4
    Unused4, //5
    Unused2, //6
    Charred, //7
    Unused9, //8
    DirectionLocked, //9
    Unused5, //10
    Sun, //11
    Moon, //12
    Metal, //13
    MetalGrille, //14
    Unused12, //15
    Unused13, //16
    Unused14, //17
    WallPassable, //18
    WallSolid, //19
    Unused16, //20
    QuadRepeater, //21
    Unused1, //22
    FlipperBig, //23
    FlipperSmall, //24
    Unused20, //25
    Unused6, //26
    Unused7, //27
    Unused10, //28
    Unused11, //29
    Unused15, //30
    Unused17, //31
    Unused18, //32
    Unused19, //33
    EmptyBlock, //34
    RandomBlock, //35
    StoneLiving, //36
    Inverter, //37
    Energizer, //38
    BoardedUp, //39
    Length
}

/// <summary>
/// None is 0 and is counted, so Length is 50. Some types, such as FlipperSmall_Inverse and
/// StoneLiving_FlipX, have no group of the same name.
/// </summary>
public enum SpecialBlockType
{
    None = 0, //0
    Glass, //1
    Stone, //2
    Plastic, //3
    Tinder, //4
    Unused3, //5
    Unused26, //6
    Unused2, //7
    Charred, //8
    Unused14, //9
    Unused4, //10
    Unused5, //11
    Unused6, //12
    Unused7, //13
    Unused8, //14
    Unused9, //15
    Metal, //16
    MetalGrille, //17
    Unused13, //18
    Unused29, //19
    Unused30, //20
    WallPassable, //21
    WallSolid, //22
    Unused15, //23
    QuadRepeater, //24
    Unused, //25
    FlipperBig, //26
    FlipperSmall, //27
    FlipperSmall_Inverse, //28
    Unused20, //29
    Unused21, //30
    Unused22, //31
    Unused23, //32
    Unused24, //33
    Unused25, //34
    Unused27, //35
    Unused28, //36
    Unused10, //37
    Unused11, //38
    Unused12, //39
    Unused17, //40
    Unused16, //41
    Unused18, //42
    Unused19, //43
    EmptyBlock, //44
    RandomBlock, //45
    StoneLiving, //46
    StoneLiving_FlipX, //47
    Inverter, //48
    Energizer, //49
    Length
}

public enum SpecialShader
{
    None = 0,
    UV,
}

public enum UVUseType
{
    None = 0,
    Basic,
    ExtendedTiled,
    ExtendedStretched,
}

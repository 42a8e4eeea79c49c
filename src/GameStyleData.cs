/*
 * Describes each game style with a localized name, an image, selectability, AI support and a
 * display order, and gathers the styles into static lists and a lookup. Initialize builds one
 * record per enum value from Puzzle up to the Length sentinel. It then sorts three lists by
 * OrderIndex, with Name breaking ties. SelectableList keeps only selectable styles, and
 * SelectableAIList keeps the subset of those with AI support. EditorList, Dictionary and EnumList
 * take every style, unused and unselectable ones included. Initialize must run before these are
 * read, and later calls do nothing.
 */
using System;
using System.Collections.Generic;

public class GameStyleData
{
    #region Constants
    public const int LOWEST_GAME_STYLE_ORDINAL = 1;
    #endregion

    #region Instance Properties
    public string Name = String.Empty;
    public GameStyle Type = GameStyle.Length;
    public bool IsSelectable = true;
    public bool IsAISupported;
    public bool IsUnused;
    public int OrderIndex;
    public GameImage Image;
    #endregion
    #region Static Properties
    public static List<GameStyleData> SelectableList = new List<GameStyleData>();
    public static List<GameStyleData> SelectableAIList = new List<GameStyleData>();
    public static List<GameStyleData> EditorList = new List<GameStyleData>();
    public static Dictionary<GameStyle, GameStyleData> Dictionary = new Dictionary<GameStyle, GameStyleData>();
    public static List<GameStyle> EnumList = new List<GameStyle>();
    #endregion

    #region Constructors
    public GameStyleData(GameStyle Type)
    {
        this.Type = Type;
        if (this.Type == GameStyle.Length)
        {
            return;
        }
        // Styles whose enum name begins with "Unused" load no name or image, so Name stays empty
        // and Image stays null.
        IsUnused = this.Type.ToString().StartsWith("Unused");
        if (!IsUnused)
        {
            this.Name = Language.Current.GetValue("GS_" + this.Type);
            this.Image = Game.Instance.LoadImage("GameModes/" + this.Type, true);
        }
        // Puzzle still gets OrderIndex 0 from the next switch, but here it is taken out of the
        // selectable lists.
        switch (this.Type)
        {
            case GameStyle.Puzzle:
                this.IsSelectable = false;
                break;
        }
        switch (this.Type)
        {
            case GameStyle.Puzzle:
                OrderIndex = 0;
                break;
            case GameStyle.Zen:
                OrderIndex = 2;
                IsAISupported = true;
                break;
            case GameStyle.Solitaire:
                OrderIndex = 3;
                IsAISupported = true;
                break;
            case GameStyle.SunAndMoon:
                OrderIndex = 6;
                break;
            case GameStyle.Frenzy:
                OrderIndex = 7;
                IsAISupported = true;
                break;
            case GameStyle.Trampoline:
                OrderIndex = 8;
                break;
            case GameStyle.LimitedStreams:
                OrderIndex = 10;
                break;
            case GameStyle.Graviton:
                OrderIndex = 11;
                break;
            case GameStyle.Shuffle:
                OrderIndex = 18;
                IsAISupported = true;
                break;
            case GameStyle.SpeedUp:
                OrderIndex = 19;
                IsAISupported = true;
                break;
            // Any style not listed, including every "Unused" one, becomes unselectable with
            // OrderIndex -1. In EditorList it therefore sorts ahead of Puzzle at 0.
            default:
                IsSelectable = false;
                OrderIndex = -1;
                break;
        }
    }
    #endregion
    #region Static Functions
    #region Internals
    private static bool HasInitialized = false;
    #endregion
    public static void Initialize()
    {
        if (HasInitialized)
        {
            return;
        }
        HasInitialized = true;
        for (GameStyle gs = GameStyle.Puzzle; gs < GameStyle.Length; gs++)
        {
            GameStyleData gsd = new GameStyleData(gs);
            if (gsd.IsSelectable)
            {
                SelectableList.Add(gsd);
                if (gsd.IsAISupported)
                {
                    SelectableAIList.Add(gsd);
                }
            }
            EditorList.Add(gsd);
            Dictionary[gs] = gsd;
            EnumList.Add(gs);
        }
        SortListOfGameStyles(SelectableList);
        SortListOfGameStyles(SelectableAIList);
        SortListOfGameStyles(EditorList);
    }

    /// <summary>
    /// Sorts in place by OrderIndex ascending, then by Name. For example, Zen at 2 comes before
    /// Solitaire at 3 whatever their names, while two styles at -1 fall back to comparing names.
    /// </summary>
    private static void SortListOfGameStyles(List<GameStyleData> ListToSort)
    {
        ListToSort.Sort(new Comparison<GameStyleData>(delegate(GameStyleData s1, GameStyleData s2)
        {
            int comp = s1.OrderIndex.CompareTo(s2.OrderIndex);
            if (comp != 0)
            {
                return comp;
            }
            return s1.Name.CompareTo(s2.Name);
        }));
    }
    #endregion
}

/*
 * Holds metadata for each player relationship: a localized name, whether it is a versus mode,
 * whether one or two players can play it, and a display order. Initialize creates one record per
 * enum value from Normal up to the Length sentinel. It files each record into the one-player,
 * two-player and full lists and a lookup, then sorts the lists by OrderIndex and then Name.
 * Finally it copies the sorted one- and two-player lists into plain enum lists, which therefore
 * share that order. It runs once, and later calls return at once.
 */
using System;
using System.Collections.Generic;

public class PlayerRelationshipData
{
    #region Constants
    public const int LOWEST_PLAYER_RELATIONSHIP_ORDINAL = 1;
    #endregion

    #region Instance Properties
    public string Name = String.Empty;
    public PlayerRelationship Type = PlayerRelationship.Length;
    public bool CanBePlayedOnePlayer = true;
    public bool CanBePlayedTwoPlayer = true;
    public bool IsVs;
    public int OrderIndex;
    #endregion
    #region Static Properties
    public static List<PlayerRelationshipData> FullList = new List<PlayerRelationshipData>();
    public static List<PlayerRelationshipData> OnePlayerList = new List<PlayerRelationshipData>();
    public static List<PlayerRelationshipData> TwoPlayerList = new List<PlayerRelationshipData>();
    public static List<PlayerRelationship> OnePlayerTypes = new List<PlayerRelationship>();
    public static List<PlayerRelationship> TwoPlayerTypes = new List<PlayerRelationship>();
    public static Dictionary<PlayerRelationship, PlayerRelationshipData> Dictionary = new Dictionary<PlayerRelationship, PlayerRelationshipData>();
    #endregion

    #region Constructors
    public PlayerRelationshipData(PlayerRelationship Type)
    {
        this.Type = Type;
        if (this.Type == PlayerRelationship.Length)
        {
            return;
        }
        this.Name = Language.Current.GetValue("PR_" + this.Type);
        // IsVs comes from the enum name starting with "VS", so VSEndurance, VSFreeform and VSRace
        // count as versus modes.
        IsVs = this.Type.ToString().StartsWith("VS");
        // Relationships not listed keep OrderIndex 0 and tie with Normal, so Name decides their
        // order.
        switch (this.Type)
        {
            case PlayerRelationship.Normal:
                OrderIndex = 0;
                break;
            case PlayerRelationship.CoOpBlockVaporizer:
                OrderIndex = 3;
                // CoOpBlockVaporizer is the only relationship barred from one-player play. Nothing
                // here clears CanBePlayedTwoPlayer, so TwoPlayerList receives every record.
                this.CanBePlayedOnePlayer = false;
                break;
            case PlayerRelationship.VSEndurance:
                OrderIndex = 5;
                break;
            case PlayerRelationship.VSFreeform:
                OrderIndex = 6;
                break;
            case PlayerRelationship.VSRace:
                OrderIndex = 7;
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
        for (PlayerRelationship pr = PlayerRelationship.Normal; pr < PlayerRelationship.Length; pr++)
        {
            var prd = new PlayerRelationshipData(pr);
            if (prd.CanBePlayedOnePlayer)
            {
                OnePlayerList.Add(prd);
            }
            if (prd.CanBePlayedTwoPlayer)
            {
                TwoPlayerList.Add(prd);
            }
            FullList.Add(prd);
            Dictionary[pr] = prd;
        }
        SortListOfPlayerRelationships(OnePlayerList);
        SortListOfPlayerRelationships(TwoPlayerList);
        SortListOfPlayerRelationships(FullList);
        // The type lists are rebuilt from the already sorted data lists. For example, Normal at 0
        // precedes CoOpBlockVaporizer at 3 in TwoPlayerTypes, and CoOpBlockVaporizer is absent
        // from OnePlayerTypes.
        OnePlayerTypes.Clear();
        foreach (PlayerRelationshipData prt in OnePlayerList)
        {
            OnePlayerTypes.Add(prt.Type);
        }
        TwoPlayerTypes.Clear();
        foreach (PlayerRelationshipData prt in TwoPlayerList)
        {
            TwoPlayerTypes.Add(prt.Type);
        }
    }

    private static void SortListOfPlayerRelationships(List<PlayerRelationshipData> ListToSort)
    {
        ListToSort.Sort(new Comparison<PlayerRelationshipData>(delegate(PlayerRelationshipData s1, PlayerRelationshipData s2)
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

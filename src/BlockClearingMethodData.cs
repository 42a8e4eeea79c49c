/*
 * Builds one metadata record per block-clearing method and indexes the records in static lookups.
 * Each record holds a localized name, a tooltip and a flag for whether objectives may use the
 * method. Initialize must run before the static collections are read. It walks the enum from Chain
 * up to the Length sentinel, so the records appear in enum order.
 */
using System;
using System.Collections.Generic;

public class BlockClearingMethodData
{
    public const int NUMBER_OF_CLEAR_METHODS_INELIGIBLE_FOR_EDITOR = 2;

    #region Instance Properties
    public string Name = String.Empty;
    public string Tooltip = String.Empty;
    public BlockClearingMethod Type = BlockClearingMethod.Length;
    public bool IsEligibleForUseInObjective = true;
    #endregion
    #region Static Properties
    public static Dictionary<BlockClearingMethod, BlockClearingMethodData> Dictionary = new Dictionary<BlockClearingMethod, BlockClearingMethodData>();
    public static List<BlockClearingMethodData> FullDataList = new List<BlockClearingMethodData>();
    public static List<BlockClearingMethodData> EligibleForObjectivesDataList = new List<BlockClearingMethodData>();
    #endregion

    #region Constructors
    /// <summary>
    /// The Length sentinel returns early and keeps the empty strings. Other values build
    /// localization keys from "BCM_" plus the enum name, e.g. "BCM_DeCharring" and
    /// "BCM_DeCharring_ToolTip".
    /// </summary>
    public BlockClearingMethodData(BlockClearingMethod Type)
    {
        this.Type = Type;
        if (this.Type == BlockClearingMethod.Length)
        {
            return;
        }
        this.Name = Language.Current.GetValue("BCM_" + this.Type);
        this.Tooltip = Language.Current.GetValue("BCM_" + this.Type + "_ToolTip");
        switch (Type)
        {
            case BlockClearingMethod.DeCharring:
            case BlockClearingMethod.AboveBoardInZen:
                // DeCharring and AboveBoardInZen are the only methods excluded here, so only they
                // are left out of EligibleForObjectivesDataList.
                IsEligibleForUseInObjective = false;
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
        // Repeated calls return at once, so the dictionary and lists never receive a second copy
        // of any method.
        if (HasInitialized)
        {
            return;
        }
        HasInitialized = true;
        for (BlockClearingMethod bcm = BlockClearingMethod.Chain; bcm < BlockClearingMethod.Length; bcm++)
        {
            BlockClearingMethodData bcmd = new BlockClearingMethodData(bcm);
            Dictionary[bcm] = bcmd;
            FullDataList.Add(bcmd);
            if (bcmd.IsEligibleForUseInObjective)
            {
                BlockClearingMethodData.EligibleForObjectivesDataList.Add(bcmd);
            }
        }
    }
    #endregion
}

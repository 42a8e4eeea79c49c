/*
 * Builds the list of screen resolutions offered to the player by merging the modes Unity reports
 * for the display with a fixed table of common sizes. Initialize first adds the reported modes,
 * marked as definitely supported. It then adds table entries not already present, skipping
 * anything under 800 wide or 600 high, and finally sorts by total pixel count. Dictionary, keyed
 * by "WxH", keeps duplicates out across both sources.
 */
using System;
using System.Collections.Generic;

public class ScreenResolutionData
{
    #region Instance Properties
    public string Name = String.Empty;
    public string Key = String.Empty;
    public int Width;
    public int Height;
    public int TotalPixels;
    public bool IsDefinitelySupported;
    #endregion
    #region Static Properties
    public static List<ScreenResolutionData> List = new List<ScreenResolutionData>();
    public static Dictionary<string, ScreenResolutionData> Dictionary = new Dictionary<string, ScreenResolutionData>();
    public static ScreenResolutionData BestMatchingAvailableNativeResolution = null;
    private static bool HasInitialized = false;
    /// <summary>
    /// Each entry is a width and height pair; Initialize reads index 0 as width and index 1 as
    /// height.
    /// </summary>
    public static int[][] DefinedResolutions = 
    { 
        new int[] { 800, 600 }, 
        new int[] { 1024, 600 },
        new int[] { 1024, 768 }, 
        new int[] { 1280, 600 }, 
        new int[] { 1280, 720 }, 
        new int[] { 1280, 768 }, 
        new int[] { 1280, 960 }, 
        new int[] { 1280, 1024 }, 
        new int[] { 1400, 1050 }, 
        new int[] { 1680, 1050 }
    };
    #endregion

    #region Constructors
    /// <summary>
    /// Key is "WxH", e.g. 1280 and 720 give "1280x720". Name appends " *" only for supported modes,
    /// giving "1280x720 *".
    /// </summary>
    public ScreenResolutionData(int Width, int Height, bool IsDefinitelySupported)
    {
        this.Width = Width;
        this.Height = Height;
        TotalPixels = this.Width * this.Height;
        this.IsDefinitelySupported = IsDefinitelySupported;
        Key = this.Width + "x" + this.Height;
        Name = Key + (this.IsDefinitelySupported ? " *" : String.Empty);
    }
    #endregion
    #region Static Functions
    public static void Initialize()
    {
        if (HasInitialized)
        {
            return;
        }
        HasInitialized = true;
        foreach (UnityEngine.Resolution r in UnityEngine.Screen.resolutions)
        {
            if (r.height < 600 || r.width < 800)
            {
                continue;
            }
            ScreenResolutionData d = new ScreenResolutionData(r.width, r.height, true);
            // A size already added is skipped, so each WxH appears once even when the display
            // reports it more than once.
            if (Dictionary.ContainsKey(d.Key))
            {
                continue;
            }
            Dictionary.Add(d.Key, d);
            List.Add(d);
        }
        foreach (int[] r in ScreenResolutionData.DefinedResolutions)
        {
            if (r[1] < 600 || r[0] < 800)
            {
                continue;
            }
            ScreenResolutionData d = new ScreenResolutionData(r[0], r[1], false);
            // Reported modes were added first, so a table size that the display also reports keeps
            // the starred, supported record.
            if (Dictionary.ContainsKey(d.Key))
            {
                continue;
            }
            Dictionary.Add(d.Key, d);
            List.Add(d);
        }
        SortListOfResolutions(List);
    }

    /// <summary>
    /// Orders by pixel count, then height, then width. For example, 1280x600 (768000 pixels) comes
    /// before 1024x768 (786432 pixels) even though it is wider.
    /// </summary>
    private static void SortListOfResolutions(List<ScreenResolutionData> ListToSort)
    {
        ListToSort.Sort(new Comparison<ScreenResolutionData>(delegate(ScreenResolutionData s1, ScreenResolutionData s2)
        {
            int comp = s1.TotalPixels.CompareTo(s2.TotalPixels);
            if (comp != 0)
            {
                return comp;
            }
            comp = s1.Height.CompareTo(s2.Height);
            if (comp != 0)
            {
                return comp;
            }
            comp = s1.Width.CompareTo(s2.Width);
            return comp;
        }));
    }
    #endregion
}

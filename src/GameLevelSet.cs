/*
 * Groups levels kept as text assets under a Resources folder in "Logic/LevelFolders/".
 * ResetLevelSetList creates one set per entry in folderList and registers each in the static
 * dictionary, the static lists and the named static fields. ResetLevels, called on one set, then
 * loads that folder's assets, works out each level's display name, and fills the name maps and
 * lists. GetLevelFilePathRelativeToApplicationDataFolder turns a level file name back into a
 * resource path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class allows the grouping of related levels, for example, "Tutorials" or "GridTutorials"
/// </summary>
public class GameLevelSet
{
	private const string TutorialLevelSetFolderName = "Tutorial";

    public const string TUTORIAL_ADVANCED = "_Advanced Tutorials";
    public const string TUTORIAL_BASIC = "_Basic Tutorials";
    public const string TUTORIAL_SPECIALBLOCKS = "_Special Block Tutorials";
    
    public const string DEMO_PUZZLES = "_DemoPuzzles";

    public const string SAMPLER = "_Sampler";

    public const string TESTING = "Testing";

    public const string ADVENTURE = "Levels For Tidalis Main Story";

	private string levelSetFolder;

	public bool IsTutorial = false;
	
	// the values in this dictionary return actual file names that are the values
	public Dictionary<string, string> levelDisplayNamesToFilenameMapping = new Dictionary<string, string>();

	// the values in this dictionary return what the language is telling us to show for a level name, which might not be the same as the filename
	public Dictionary<string, string> levelFilenamesToDisplayNameMapping = new Dictionary<string, string>();

	// this list contains a list of all levels to show, in the proper order, and will permit regular scrolling
	public List<string> levelDisplayNamesForDisplay = new List<string>();

	// this is an unordered collection of all the levels
	public List<string> levelDisplayNamesAll = new List<string>();
	/// <summary>
	/// File names in load order, kept in step with levelDisplayNamesAll.
	/// </summary>
	public List<string> levelFileNamesAll = new List<string>();

	/// <summary>
	/// The constructor is private, so sets are created only by ResetLevelSetList.
	/// </summary>
	private GameLevelSet(string LevelSetFolder)
	{
		this.levelSetFolder = LevelSetFolder;
	}

    public string LevelSetFolder
	{
		get { return levelSetFolder; }
	}

	public static GameLevelSet TutorialsAdvanced = null;
	public static GameLevelSet TutorialsBasic = null;
	public static GameLevelSet TutorialsSpecialBlock = null;
	public static GameLevelSet DemoPuzzles = null;
	public static GameLevelSet Sampler = null;

	public static GameLevelSet Adventure = null;

    /// <summary>
    /// Returns null when no set is registered under the "Tutorial" folder name.
    /// </summary>
    public static GameLevelSet TutorialLevelSet{ get { return LevelSetDictionary.ContainsKey(TutorialLevelSetFolderName)?LevelSetDictionary[TutorialLevelSetFolderName]:null; } }
	public static Dictionary<string, GameLevelSet> LevelSetDictionary = new Dictionary<string, GameLevelSet>();
	public static List<GameLevelSet> LevelSetListDisplay= new List<GameLevelSet>();
	public static List<GameLevelSet> LevelSetListFull= new List<GameLevelSet>();

    /// <summary>
    /// Sets are created and added to LevelSetListFull in this order.
    /// </summary>
    static string[] folderList = new[]
    {
        TUTORIAL_ADVANCED,
        TUTORIAL_BASIC,
        DEMO_PUZZLES,
        SAMPLER,
        TUTORIAL_SPECIALBLOCKS,
        ADVENTURE,
    };

	public  void ResetLevels()
	{
		// Everything is cleared first, so calling the method again does not add duplicate entries.
		levelDisplayNamesToFilenameMapping.Clear();
		levelFilenamesToDisplayNameMapping.Clear();
		levelDisplayNamesForDisplay.Clear();
		levelDisplayNamesAll.Clear();
		levelFileNamesAll.Clear();
		
		var resourceLocation = "Logic/LevelFolders/" + LevelSetFolder;
		// If anything throws, loading stops for the whole folder. Entries added before the failure
		// stay, and the display list is left unsorted.
		try
		{
			// load all Resources in the levelFolders folder
            var textAssets = Resources.LoadAll(resourceLocation, typeof(TextAsset));

			foreach (var textAsset in textAssets)
			{
                var tx = (TextAsset) textAsset;
				// fill the list and dictionaries every time, so it will be ready when levelDisplayNamesForDisplay is asked for
				var assetLines = tx.text.Split('\n');
				

				var prettyDisplayName = string.Empty;
                for (var j = 0; j < assetLines.Length; j++)
                {
                    var line = assetLines[j];

					// The first line of an asset starting with CompressedData ends the scan. Its
					// BZip payload is expanded, and a DisplayName line is looked for inside it.
					if (line.StartsWith("CompressedData:"))
					{
                        var compressedRange = line.Substring("CompressedData:".Length);
						if (compressedRange != string.Empty)
						{
							var decompressedRange = Compressor.DecompressStringBZip(compressedRange);

                            // '\r' becomes '\n' and doubled newlines are collapsed, so CRLF text
                            // splits into one line each.
                            decompressedRange = decompressedRange.Replace('\r', '\n').Replace("\n\n", "\n");
                            var decompressedLines = decompressedRange.Split('\n');
                            foreach (var decompressedLine in decompressedLines)
                            {
								if (decompressedLine.StartsWith("DisplayName:"))
								{
									try
									{
										// The display name is BZip-compressed as well. A failed
										// decompression is swallowed, and the search moves on to
										// the next line.
										prettyDisplayName = Compressor.DecompressStringBZip(decompressedLine.Substring("DisplayName:".Length));
										break;
									}
									catch
									{
									}
								}
                            }
						}
						// The scan stops here even when no display name was found in the
						// compressed block.
						break;
					}
					else if (line.StartsWith("DisplayName:"))
					{
						try
						{
							prettyDisplayName = Compressor.DecompressStringBZip(line.Substring("DisplayName:".Length));
							break;
						}
						catch
						{
						}
					}
				}
				// If no display name was found, the asset's own name is used.
				if (prettyDisplayName == string.Empty)
				{
					prettyDisplayName = textAsset.name;
				}

				// If two assets share a display name, the later one wins in this map, but both
				// still appear in the lists.
				levelDisplayNamesToFilenameMapping[prettyDisplayName] = textAsset.name;
				
				levelFilenamesToDisplayNameMapping[textAsset.name] = prettyDisplayName;

				levelFileNamesAll.Add(tx.name);
				
				levelDisplayNamesAll.Add(prettyDisplayName);
				levelDisplayNamesForDisplay.Add(prettyDisplayName);
			}
			
			// do the default sorting
			levelDisplayNamesForDisplay.Sort(new AlphanumComparator());
		}
		catch(Exception)
		{
			// nothing could be loaded, so moving on
        }
	}

	public  string GetLevelFilePathRelativeToApplicationDataFolder(string level)
	{
		// Null or empty input returns null; any other name is joined to this set's folder path.
		if (level == null || level == string.Empty)
		{
			return null;
		}
		
		return "Logic/LevelFolders/" + LevelSetFolder + "/" + level;
	}
    
	public static void ResetLevelSetList()
	{
		LevelSetDictionary.Clear();
		LevelSetListDisplay.Clear();
		LevelSetListFull.Clear();
        
        foreach (var folderName in folderList)
        {
            var levelSet = new GameLevelSet(folderName);

            // Each of the six names in folderList has its own case, so none reaches default and
            // LevelSetListDisplay stays empty. Every set still goes into LevelSetListFull and the
            // dictionary. The three tutorial folders are flagged IsTutorial.
            switch (folderName)
            {
                case TUTORIAL_ADVANCED:
                    TutorialsAdvanced = levelSet;
					levelSet.IsTutorial = true;
                    break;

                case TUTORIAL_BASIC:
                    TutorialsBasic = levelSet;
					levelSet.IsTutorial = true;
                    break;
                case TUTORIAL_SPECIALBLOCKS:
                    TutorialsSpecialBlock = levelSet;
					levelSet.IsTutorial = true;
                    break;
                case DEMO_PUZZLES:
                    DemoPuzzles = levelSet;
                    break;
                case SAMPLER:
                    Sampler = levelSet;
                    break;
                case ADVENTURE:
                    Adventure = levelSet;
                    break;
                case TESTING:
                    break;
                default:
                    LevelSetListDisplay.Add(levelSet);
                    break;
            }
            LevelSetListFull.Add(levelSet);
            // The dictionary is keyed by folder name, so a repeated name would replace the earlier
            // set.
            LevelSetDictionary[levelSet.LevelSetFolder] = levelSet;
        }
	}
}

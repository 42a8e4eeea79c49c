/*
 * Loads localized strings from XML text resources and serves them by ID. Each Language instance
 * first reads a file under Language/trans and then the file under the language's own folder, and
 * entries from the first file win when an ID appears in both. Initialize builds three static
 * instances, then InitializeFromCurrent copies a fixed set of UI strings from Current into static
 * fields, removing them from Current as it goes. Looking up an absent ID logs it once per instance
 * and returns a "MISSING LOCALIZATION:" marker, while the GetTranslated...IfAny helpers return
 * null instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;
using System.IO;

public class Language
{
    /// <summary>
    /// This keeps track of if a language file is opened successfully - if it is we know not to show missing translation
    /// errors for non-translation files
    /// </summary>
    public bool WasFileOpened;

    /// <summary>
    /// LanguageName picks the folder under Language/ for the per-language file; LanguageFile is the
    /// resource name looked up in both folders.
    /// </summary>
    public string LanguageName = string.Empty;
    public string LanguageFile = string.Empty;

    /// <summary>
    /// Maps IDs to text; GetValueOnce removes entries from it.
    /// </summary>
    private Dictionary<string, string> valuesDictionary = new Dictionary<string, string>();
    /// <summary>
    /// IDs already reported missing, so each one is logged only once per instance.
    /// </summary>
    private Dictionary<string, bool> missingValues = new Dictionary<string, bool>();

    /// <summary>
    /// Order matters: loading the trans file first sets HasLoadedTrans, which makes the second pass
    /// add only IDs that are still absent.
    /// </summary>
    public Language(string LanguageName, string LanguageFile, bool TreatMissingFileAsEmptyFile)
    {
        this.LanguageName = LanguageName;
        this.LanguageFile = LanguageFile;

        OpenLanguageFile(true, TreatMissingFileAsEmptyFile);
        OpenLanguageFile(false, TreatMissingFileAsEmptyFile);
    }

    private void OpenLanguageFile(bool Trans, bool TreatMissingFileAsEmptyFile)
    {
        string LanguageLocation;
        if (Trans)
            LanguageLocation = "Language/trans/" + LanguageFile;
        else
            LanguageLocation = "Language/" + LanguageName + "/" + LanguageFile;

        // Resources.Load takes the path without a file extension and returns null when no asset
        // matches.
        TextAsset resData = (TextAsset)Resources.Load(LanguageLocation, typeof(TextAsset));
        // With TreatMissingFileAsEmptyFile set, nothing is logged. Otherwise a missing trans file
        // is silent and only a missing per-language file is logged.
        if (resData == null)
        {
            // Only have missing file errors on one pass
            if (TreatMissingFileAsEmptyFile)
            {
            }
            else if (!Trans)
                Configuration.WriteToErrorFile("LocalizationMissingErrors", "Missing file", LanguageLocation);

            // Either way, just return
            return;
        }

        XmlDocument languageDocument = null;
        XmlElement languageRoot = null;

        try
        {
            languageDocument = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched.
            languageDocument.XmlResolver = null;
            using (StringReader SR = new StringReader(resData.text))
            {
                SR.Read(); // skip first character
                languageDocument.Load(SR);
            }
            languageRoot = languageDocument.DocumentElement;
        }
        catch (Exception E)
        {
            // Parse failures are logged only for the per-language file; either way the instance
            // keeps whatever entries it already holds.
            if (!Trans)
                Configuration.WriteToErrorFile("LocalizationMissingErrors", "Error Opening file", LanguageLocation + "\n:: " + E + "\n::" + resData.text + "," + resData.text.Length + "::");

            return;
        }

        // explicitly set "is opened" var based on file type
        if (Trans)
            HasLoadedTrans = true;
        else
            WasFileOpened = true;

        if (languageRoot == null)
        {
            Configuration.WriteToErrorFile("LocalizationMissingErrors", "Missing root xml element in file", LanguageLocation);
            return;
        }

        char[] Separators = new char[4] { ' ', '.', ',', '-' };
        // Each <ln> element anywhere under the root supplies one entry from its id attribute and
        // its text. If the trans file has Win=X and the language file has Win=Y and Lose=Z, the
        // result is Win=X, Lose=Z.
        foreach (XmlNode LocaSegment in languageRoot.GetElementsByTagName("ln"))
        {
            try
            {
                // Translated text is loaded first; normal text only fills in what it lacks

                if (Trans || !HasLoadedTrans)
                {
                    // Dictionary.Add throws on a duplicate ID, and a missing id attribute throws
                    // as well; both are caught below and logged per node, and the first value is
                    // kept.
                    valuesDictionary.Add(LocaSegment.Attributes["id"].Value, FormatInnerText(LocaSegment.InnerText));

                    // WordsLoaded is static, so in test mode it totals words across every
                    // instance, counting the raw text split on space, period, comma and hyphen.
                    if (Game.Instance.TestMode)
                        WordsLoaded += LocaSegment.InnerText.Split(Separators, StringSplitOptions.RemoveEmptyEntries).Length;
                }
                else if (!valuesDictionary.ContainsKey(LocaSegment.Attributes["id"].Value))
                {
                    valuesDictionary.Add(LocaSegment.Attributes["id"].Value, FormatInnerText(LocaSegment.InnerText));

                    if (Game.Instance.TestMode)
                        WordsLoaded += LocaSegment.InnerText.Split(Separators, StringSplitOptions.RemoveEmptyEntries).Length;
                }
            }
            catch (Exception E)
            {
                // The ?. keeps the log call from throwing when a missing id attribute is what
                // failed.
                Configuration.WriteToErrorFile("LocalizationMissingErrors", "Error adding node", "Error adding " + LocaSegment.Attributes["id"]?.Value + "(" + LanguageLocation + "): " + E);
            }
        }
    }

    /// <summary>
    /// Text with no CR or LF is returned unchanged, so tabs become five spaces only when the text
    /// also has a line break. For example, "a\r\nb\rc" becomes "a\nb\nc".
    /// </summary>
    public static string FormatInnerText(string InnerText)
    {
        // Shortcut since it's always formatted this way..
        // Well might as well make it more robost
        if (InnerText.IndexOf('\r') < 0 && InnerText.IndexOf('\n') < 0)
            return InnerText;

        // First replace existing "\r\n" (must be first), and then anything leftover.
        return InnerText.Replace("\r\n", "\n").Replace("\n\r", "\n").Replace("\r", "\n").Replace("\t", "     ");
    }

    /// <summary>
    /// Only checks for the ID; unlike GetValue, an absent ID is not logged.
    /// </summary>
    public bool Contains(string ID)
    {
        return valuesDictionary.ContainsKey(ID);
    }

    /// <summary>
    /// Returns the stored text, or the marker "MISSING LOCALIZATION:" followed by the ID, so
    /// callers always get a non-null string.
    /// </summary>
    public string GetValue(string ID)
    {
        if (valuesDictionary.ContainsKey(ID))
        {
            return valuesDictionary[ID];
        }

        if (!missingValues.ContainsKey(ID))
        {
            missingValues[ID] = true;
            Configuration.WriteToErrorFile("LocalizationMissingErrors", "MISSING LOCALIZATION", ID);
        }

        return "MISSING LOCALIZATION:" + ID;
    }

    /// <summary>
    /// After this call, a later lookup of the same ID counts as missing: it is logged and returns
    /// the marker.
    /// </summary>
    public string GetValueOnce(string ID)
    {
        if (valuesDictionary.ContainsKey(ID))
        {
            string Value = valuesDictionary[ID];

            // The point of GetValueOnce is to save memory, so get rid of it from collection
            valuesDictionary.Remove(ID);

            return Value;
        }

        if (!missingValues.ContainsKey(ID))
        {
            missingValues[ID] = true;
            Configuration.WriteToErrorFile("LocalizationMissingErrors", "MISSING LOCALIZATION", ID);
        }

        return "MISSING LOCALIZATION:" + ID;
    }
    
    /// <summary>
    /// These stay null until Initialize has run.
    /// </summary>
    public static Language Current;
    public static Language CurrentWebDemo;
    public static Language TranslatedDynamicText;
    public static int WordsLoaded;

    /// <summary>
    /// True once this instance's trans file has parsed.
    /// </summary>
    public bool HasLoadedTrans = false;

    /// <summary>
    /// Only the dynamic-text instance treats a missing file as empty; the other two log a missing
    /// per-language file. Must run before InitializeFromCurrent and before the static helpers
    /// below.
    /// </summary>
    public static void Initialize(string LanguageSet)
    {
        Current = new Language(LanguageSet, "tidalis", false);
        CurrentWebDemo = new Language(LanguageSet, "tidaliswebdemo", false);
        TranslatedDynamicText = new Language(LanguageSet, "translateddynamictext", true);

        InitializeFromCurrent();
    }

    /// <summary>
    /// Because GetValueOnce removes each entry, calling this twice on the same Current sets every
    /// field to its "MISSING LOCALIZATION:" marker the second time; calling Initialize first
    /// creates a fresh Current.
    /// </summary>
    public static void InitializeFromCurrent()
    {
        EditorInstructions = Current.GetValueOnce("EditorInstructions");
        TestStart = Current.GetValueOnce("TestStart");
        TestStop = Current.GetValueOnce("TestStop");
        Restart = Current.GetValueOnce("Restart");
        Reload = Current.GetValueOnce("Reload");
        NextPuzzle = Current.GetValueOnce("NextPuzzle");
        NextTutorial = Current.GetValueOnce("NextTutorial");
        ThemeEditorInstructions = Current.GetValueOnce("ThemeEditorInstructions");
        TimeElapsed = Current.GetValueOnce("TimeElapsed");
        TimeRemaining = Current.GetValueOnce("TimeRemaining");
        MovesElapsed = Current.GetValueOnce("MovesElapsed");
        MovesRemaining = Current.GetValueOnce("MovesRemaining");
        StreamCredits = Current.GetValueOnce("StreamCredits");
        SpeedIncrease = Current.GetValueOnce("SpeedIncrease");
        Score = Current.GetValueOnce("Score");
        Score1 = Current.GetValueOnce("Score1");
        Score2 = Current.GetValueOnce("Score2");
        Board1 = Current.GetValueOnce("Board1");
        Board2 = Current.GetValueOnce("Board2");
        BoardEditor = Current.GetValueOnce("BoardEditor");
        Win = Current.GetValueOnce("Win");
        Lose = Current.GetValueOnce("Lose");
        TutorialFriendlyLose = Current.GetValueOnce("TutorialFriendlyLose");
        Paused = Current.GetValueOnce("Paused");
        ModeNormal = Current.GetValueOnce("ModeNormal");
        ModeBeginnerOpposing = Current.GetValueOnce("ModeBeginnerOpposing");
        ModeExpertOpposing = Current.GetValueOnce("ModeExpertOpposing");
        Speed = Current.GetValueOnce("Speed");
        AuthorizeCycles = Current.GetValueOnce("AuthorizeCycles");
        Turns = Current.GetValueOnce("Turns");
        Loading = Current.GetValueOnce("Loading");
        ContinueAdventure = Current.GetValueOnce("ContinueAdventure");
        BackToAdventureMap = Current.GetValueOnce("BackToAdventureMap");
        TrialMode = Current.GetValueOnce("TrialMode");
        Trial = Current.GetValueOnce("Trial");
        FoundUpdates = Current.GetValueOnce("FoundUpdates");
        Official = Current.GetValueOnce("Official");
        Beta = Current.GetValueOnce("Beta");
        LevelBy = Current.GetValueOnce("LevelBy");
        BoardPaletteCurrent = Current.GetValueOnce("BoardPaletteCurrent");
        BoardPaletteWall = Current.GetValueOnce("BoardPaletteWall");
        BoardPaletteRemove = Current.GetValueOnce("BoardPaletteRemove");
        BoardPaletteDirectionLocked = Current.GetValueOnce("BoardPaletteDirectionLocked");
        BoardPaletteBoardedUp = Current.GetValueOnce("BoardPaletteBoardedUp");
        BoardPaletteRandomize = Current.GetValueOnce("BoardPaletteRandomize");
        NoneSelected = Current.GetValueOnce("NoneSelected");
        LoadingImage = Current.GetValueOnce("LoadingImage");
        MainMenuPlayers1 = Current.GetValueOnce("MainMenuPlayers1");
        MainMenuPlayers2Local = Current.GetValueOnce("MainMenuPlayers2Local");
        MainMenuPlayers2Network = Current.GetValueOnce("MainMenuPlayers2Network");
        MainMenuPlayersTooltip = Current.GetValueOnce("MainMenuPlayersTooltip");
    }

    /// <summary>
    /// Stay empty until InitializeFromCurrent runs.
    /// </summary>
    public static string EditorInstructions = String.Empty;
    public static string TestStart = String.Empty;
    public static string TestStop = String.Empty;
    public static string Restart = String.Empty;
    public static string Reload = String.Empty;
    public static string NextPuzzle = String.Empty;
    public static string NextTutorial = String.Empty;
    public static string ThemeEditorInstructions = String.Empty;
    public static string TimeElapsed = String.Empty;
    public static string TimeRemaining = String.Empty;
    public static string MovesElapsed = String.Empty;
    public static string MovesRemaining = String.Empty;
    public static string StreamCredits = String.Empty;
    public static string SpeedIncrease = String.Empty;
    public static string Score = String.Empty;
    public static string Score1 = String.Empty;
    public static string Score2 = String.Empty;
    public static string Board1 = String.Empty;
    public static string Board2 = String.Empty;
    public static string BoardEditor = String.Empty;
    public static string Win = String.Empty;
    public static string Lose = String.Empty;
    public static string TutorialFriendlyLose = String.Empty;
    public static string Paused = String.Empty;
    public static string ModeNormal = String.Empty;
    public static string ModeBeginnerOpposing = String.Empty;
    public static string ModeExpertOpposing = String.Empty;
    public static string Speed = String.Empty;
    public static string AuthorizeCycles = String.Empty;
    public static string Turns = String.Empty;
    public static string Loading = String.Empty;
    public static string ContinueAdventure = String.Empty;
    public static string BackToAdventureMap = String.Empty;
    public static string TrialMode = String.Empty;
    public static string Trial = String.Empty;
    public static string FoundUpdates = String.Empty;
    public static string Official = String.Empty;
    public static string Beta = String.Empty;
    public static string LevelBy = String.Empty;
    public static string BoardPaletteCurrent = String.Empty;
    public static string BoardPaletteWall = String.Empty;
    public static string BoardPaletteRemove = String.Empty;
    public static string BoardPaletteDirectionLocked = String.Empty;
    public static string BoardPaletteBoardedUp = String.Empty;
    public static string BoardPaletteRandomize = String.Empty;
    public static string NoneSelected = String.Empty;
    public static string LoadingImage = String.Empty;
    public static string MainMenuPlayers1 = String.Empty;
    public static string MainMenuPlayers2Local = String.Empty;
    public static string MainMenuPlayers2Network = String.Empty;
    public static string MainMenuPlayersTooltip = String.Empty;
    
    /// <summary>
    /// The Contains check keeps absent keys out of the missing-value log, so callers get null and
    /// choose their own fallback.
    /// </summary>
    public static string GetTranslatedAdventureTitleIfAny(string AdventureFolderName)
    {
        string LocaKeyName = "AdventureTitle_" + AdventureFolderName;
        if (TranslatedDynamicText.Contains(LocaKeyName))
            return TranslatedDynamicText.GetValue(LocaKeyName);

        return null;
    }

    public static string GetTranslatedLevelSetTitleIfAny(string LevelSetFolderName)
    {
        string LocaKeyName = "LevelSetTitle_" + LevelSetFolderName;
        if (TranslatedDynamicText.Contains(LocaKeyName))
            return TranslatedDynamicText.GetValue(LocaKeyName);

        return null;
    }

    public static string GetTranslatedLevelDisplayNameIfAny(string LevelSetFolderName, string LevelFileName)
    {
        // Keys are built from the folder and file names; set "Intro" with file "Level1" gives
        // "LevelLoca_Intro_Level1_DisplayName".
        string LocaKeyName = "LevelLoca_" + LevelSetFolderName + "_" + LevelFileName + "_DisplayName";
        if (TranslatedDynamicText.Contains(LocaKeyName))
            return TranslatedDynamicText.GetValue(LocaKeyName);

        return null;
    }

    public static string GetTranslatedLevelDuringPlayTextIfAny(string LevelSetFolderName, string LevelFileName)
    {
        string LocaKeyName = "LevelLoca_" + LevelSetFolderName + "_" + LevelFileName + "_DuringPlayText";
        if (TranslatedDynamicText.Contains(LocaKeyName))
            return TranslatedDynamicText.GetValue(LocaKeyName);

        return null;
    }

    public static string GetTranslatedLevelAfterWinTextIfAny(string LevelSetFolderName, string LevelFileName)
    {
        string LocaKeyName = "LevelLoca_" + LevelSetFolderName + "_" + LevelFileName + "_AfterWinText";
        if (TranslatedDynamicText.Contains(LocaKeyName))
            return TranslatedDynamicText.GetValue(LocaKeyName);

        return null;
    }

    public static string GetTranslatedLevelAfterLossTextIfAny(string LevelSetFolderName, string LevelFileName)
    {
        string LocaKeyName = "LevelLoca_" + LevelSetFolderName + "_" + LevelFileName + "_AfterLossText";
        if (TranslatedDynamicText.Contains(LocaKeyName))
            return TranslatedDynamicText.GetValue(LocaKeyName);

        return null;
    }

    public static string GetTranslatedSceneTextIfAny(string SceneFileName, int SceneSegmentIndex, int SegmentTextDisplayIndex, int TextDisplaySegmentIndex)
    {
        // The three indices are joined in parameter order; ("Opening", 2, 0, 1) gives
        // "SceneLoca_Opening_2_0_1".
        string LocaKeyName = "SceneLoca_" + SceneFileName + "_" + SceneSegmentIndex + "_" + SegmentTextDisplayIndex + "_" + TextDisplaySegmentIndex;
        if (TranslatedDynamicText.Contains(LocaKeyName))
            return TranslatedDynamicText.GetValue(LocaKeyName);

        return null;
    }
}

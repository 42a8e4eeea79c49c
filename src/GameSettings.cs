/*
 * Holds user options with their defaults: screen mode, sound, keyboard and mouse-drag tuning,
 * networking, the last game setup chosen, and per-player preferences. Two properties keep derived
 * fields in step: SoundVolume sets EffectiveSoundVolume, and MinMouseDragDistDisp sets
 * MinMouseDragDistSim. The constructor replaces the default fullscreen size and refresh rate with
 * the current screen's, then assigns both properties to themselves so their derived fields are
 * computed from the defaults.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSettings
{
    const short SERIALIZATION_VERSION = 9;



    /// <summary>
    /// The constructor overwrites this default with the current screen resolution.
    /// </summary>
    public int FullscreenWidth=1024;


    public int FullscreenHeight= 768;


    public int FullscreenPreferredRefreshRate;


    public bool DisableSound;


    public bool DisableMusic;

    public int KeyboardSpeed = 10;



    public List<PlayerPreferences> PlayerPreferencesList = new List<PlayerPreferences>();

    public int NetworkPort=32321;

    public bool SkipBatchNetworkSending;

    public string LastManualServerIP= string.Empty;

    public bool DefaultToHintsMode= true;

    public bool AllowDragAcrossAnyColors;

    public bool SmartDragMode;

    public int MaximumDragSensitivity= 1000;

    public int DragVectorMagnitudePerDesensitizationIncrement= 20000;

    public int MaximumDragDesensitization= 7000;

    public int MinimumPercentOfMajorVectorForDragConsideration= 90;

    public int CyclesToRetainHistoricalVectorMagnitudes= 30;

    public InputBindings Bindings = InputBindings.CreateDefaultInputBindings();

    public bool UseSpaceTimeVortexMouseDragSensitivityCalculation;


    public bool MouseAssignedToLeftBoard = true;
    public bool AutoMuteSound;
    public bool DisableAutoMarking;

    public bool KeyboardAssignedToLeftBoard;


    public int LastBoardWidth = Configuration.DefaultBoardWidth;

    public int LastBoardHeight = Configuration.DefaultBoardHeight;

    public List<GameStyle> LastSelectedGameStyles = new List<GameStyle>();

    public PlayerRelationship LastSelectedPlayerRelationship = PlayerRelationship.Normal;

    public int LastSelectedTimeLimit = 4;

    public int LastSelectedActionDifficulty = 1;
    public int LastSelectedAIDifficulty = 1;

    public int LastSelectedSpecialBlockFrequency = 1000;

    public int LastSelectedEmbeddedItemFrequency = 1000;

    public List<SpecialBlockGroup> LastIncludedSpecialBlocks = new List<SpecialBlockGroup>();

    public static string FileAddendum = string.Empty;

    private int soundVolume = 90;


    public int SoundVolume
    {
        get { return soundVolume; }
        set
        {
            // The percentage becomes a 0..1 factor, so 90 gives 0.9.
            soundVolume = value;
            EffectiveSoundVolume = soundVolume / 100.0f;
        }
    }

    public float EffectiveSoundVolume;


    public int MinMouseDragDistSim;

    private int minMouseDragDistDisp = 3;

    public int MinMouseDragDistDisp
    {
        get { return minMouseDragDistDisp; }
        set
        {
            minMouseDragDistDisp = value;
            // Display pixels are scaled into simulation units, so 3 becomes 3 × SimScale.
            MinMouseDragDistSim = minMouseDragDistDisp * Configuration.SimScale;
        }
    }

    // these are just here to remember the serialization version (for upgrading to future version) after this is deserialized
    short loadedSerializationVersion = 0;

    public GameSettings()
    {
        FullscreenWidth= Screen.currentResolution.width;
        FullscreenHeight= Screen.currentResolution.height;
        FullscreenPreferredRefreshRate= Screen.currentResolution.refreshRate;
        // Assigning each property to itself runs its setter, so the derived fields do not stay at
        // their zero defaults.
        SoundVolume= SoundVolume;
        MinMouseDragDistDisp= MinMouseDragDistDisp;
    }
}

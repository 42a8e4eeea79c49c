/*
 * Runs the game from Unity's callbacks. Awake builds the GUI styles and the audio source. Start
 * loads settings, sounds, data tables, images and animators, and it measures text sizes.
 * FixedUpdate steps the simulation at the chosen speed, and Update sizes the display, checks input
 * and redraws. OnGUI handles mouse events and the interface. Most state lives in singletons such
 * as Game, GameLoop, GameDisplay and InputHandling.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmevel.Universal;

/// <summary>
/// The behaviour on the main camera, which starts the game and drives it: Start loads everything, FixedUpdate runs
/// the simulation, Update takes the keyboard and draws the boards, OnGUI takes the mouse and draws the interface
/// </summary>
public class MainCameraLogic : MonoBehaviour
{
    public static MainCameraLogic Instance;

    public GUISkin CurrentSkin;
    public GUIStyle StyleLightNormal, StyleLightSmall, StyleBlackSemiSmall, StyleBlackSmall, StyleBlackNormal, StyleBlackBig, StyleBlackHuge,
        StyleBlackMedium, StyleBlackTiny;

    /// <summary>
    /// Counts the fixed steps skipped while the game speed is negative.
    /// </summary>
    private int slowSimulationSkip;

    private static GUIStyle CreateStyle(int FontSize)
    {
        GUIStyle style = new GUIStyle();
        style.fontSize = FontSize;
        return style;
    }

    void Awake()
    {
        Instance = this;

        //what the inspector holds in the editor: the skin with the custom styles named in GameDisplay, and the fonts
        CurrentSkin = new GUISkin();
        // The array is sized so that index STYLE_BUTTON_HIGHLIGHTED exists, and every custom style
        // starts at font size 14.
        GUIStyle[] customStyles = new GUIStyle[GameDisplay.STYLE_BUTTON_HIGHLIGHTED + 1];
        for (int i = 0; i < customStyles.Length; i++)
            customStyles[i] = CreateStyle(14);
        CurrentSkin.customStyles = customStyles;
        StyleLightNormal = CreateStyle(14);
        StyleLightSmall = CreateStyle(11);
        StyleBlackSemiSmall = CreateStyle(16);
        StyleBlackSmall = CreateStyle(13);
        StyleBlackNormal = CreateStyle(18);
        StyleBlackBig = CreateStyle(28);
        StyleBlackHuge = CreateStyle(40);
        StyleBlackMedium = CreateStyle(22);
        StyleBlackTiny = CreateStyle(10);

        // Update later reads this camera's pixel size, so it has to be set before the first
        // Update.
        Game.Instance.MainCameraCamera = Camera.main;
        Game.Instance.audioObj = new GameObject("Audio");
        Game.Instance.audioSource = Game.Instance.audioObj.AddComponent<AudioSource>();
    }

    void Start()
    {
        Language.Initialize("English");
        Game.Instance.GameSettings = new GameSettings();
        GameSoundObject.Initialize();
        // Every clip under Resources/Sounds gets a group under its own name; the indexer in
        // AddSound replaces an existing group instead of throwing when a name repeats.
        foreach (Object clip in Resources.LoadAll("Sounds", typeof(AudioClip)))
            AddSound(clip.name);
        // The bound is inclusive, so STANDARD_COLOR_COUNT plus one color folders each get Chain2
        // to Chain20 and Fanfare1 to Fanfare5.
        for (int color = 0; color <= BlockColor.STANDARD_COLOR_COUNT; color++)
        {
            for (int i = 2; i <= 20; i++)
                AddSound("Block" + color + "/Chain" + i);
            for (int i = 1; i <= 5; i++)
                AddSound("Block" + color + "/Fanfare" + i);
        }

        ActionDifficultyData.LoadAll();
        PlayerRelationshipData.Initialize();
        BlockColor.LoadAll();
        SpecialBlockGroupData.Initialize();
        GameStyleData.Initialize();
        BlockClearingMethodData.Initialize();
        ScreenResolutionData.Initialize();
        GameLevelSet.ResetLevelSetList();
        GameTheme.ResetThemesList();

        Game game = Game.Instance;
        Block.selectedBlockImage = game.LoadImage("Misc/SelectedBlock", true);
        Block.selectedBlockFullImage = game.LoadImage("Misc/SelectedBlockFull", true);
        Block.fallingBlockImage = game.LoadImage("Misc/FallingBlock", true);
        Block.directionLockedBlockImage = game.LoadImage("Misc/DirectionLockedBlock", true);
        Block.boardedUpBlockImage = game.LoadImage("Misc/BoardedUpBlock", true);
        // Game.LoadAnimator returns null for a folder with no frames, so these fields can end up
        // null.
        Block.StandardDyingAnimator = LoadAnimator("Misc/StandardDying", false);
        LoadAnimator("Misc/WinEffect", false);
        BoardStream.imgEnergized = game.LoadImage("Misc/Energized", true);
        BoardStream.imgInverted = game.LoadImage("Misc/Inverted", true);
        GameDisplay.Instance.imgCursorReady = LoadAnimator("Misc/CursorReady", true);
        GameDisplay.Instance.imgCursorArrow = game.LoadImage("Misc/CursorArrow", true);
        GameDisplay.Instance.imgSecondaryCursor = LoadAnimator("Misc/SecondaryCursor", true);
        GameDisplay.Instance.ZenmevelLogo = game.LoadImage("Logos/Zenmevel", true);

        UnityRenderer renderer = GameDisplay.Instance.renderer;
        Block.BlockManualMarkLetters = new string[] { "1", "2", "3", "4" };
        Block.BlockManualMarkLetterSizes = new ZenmevelSize[Block.BlockManualMarkLetters.Length];
        for (int i = 0; i < Block.BlockManualMarkLetters.Length; i++)
            Block.BlockManualMarkLetterSizes[i] = renderer.MeasureGUIText(Block.BlockManualMarkLetters[i], FontType.BlackSmall, 1);
        Block.BlockAutoMarkLetter = "*";
        Block.BlockAutoMarkLetterSize = renderer.MeasureGUIText(Block.BlockAutoMarkLetter, FontType.BlackSmall, 1);
        //a chain can hold every block a full board has, and those above it
        Block.BlocksInChainSizesSmall = new ZenmevelSize[Configuration.BoardMaxWidth * Configuration.BoardMaxHeight * 2];
        Block.BlocksInChainSizesLarge = new ZenmevelSize[Block.BlocksInChainSizesSmall.Length];
        // Entry i holds the measured size of i written out, so a count indexes its own size
        // directly; for example, 12 reads entry 12.
        for (int i = 0; i < Block.BlocksInChainSizesSmall.Length; i++)
        {
            Block.BlocksInChainSizesSmall[i] = renderer.MeasureGUIText(i.ToString(), FontType.BlackSmall, 1);
            Block.BlocksInChainSizesLarge[i] = renderer.MeasureGUIText(i.ToString(), FontType.BlackSemiSmall, 1);
        }

        // This is set only after everything above has loaded.
        InputHandling.Instance.CanDoFullInputCheck = true;
    }

    private static void AddSound(string Name)
    {
        Game.Instance.Sounds[Name] = new GameSoundGroup(Name);
    }

    /// <summary>
    /// The folder name is also the animator's key in Game.GlobalAnimators, so loading the same
    /// folder again replaces the earlier entry.
    /// </summary>
    private static GameImageAnimator LoadAnimator(string Folder, bool IsGlobal)
    {
        List<GameImage> frames = new List<GameImage>();
        Game.Instance.FillAnimationList(frames, Folder, true);
        return Game.Instance.LoadAnimator(Folder, frames, IsGlobal);
    }

    //one simulation cycle per fixed step, more or fewer as the debug game speed asks
    void FixedUpdate()
    {
        int speed = GameLoop.Instance.GameSpeed;
        if (speed >= 0)
        {
            // A speed n at or above zero runs n + 1 cycles per step, so 0 runs one and 2 runs
            // three.
            for (int i = 0; i <= speed; i++)
                GameLoop.Instance.RunFrame();
        }
        else if (++slowSimulationSkip > -speed)
        {
            // With a negative speed, one cycle runs every (-speed + 1) steps: at -2 the counter
            // reaches 3 on the third step, resets, and runs once.
            slowSimulationSkip = 0;
            GameLoop.Instance.RunFrame();
        }
        // Streaming and animations advance on every fixed step whatever the speed, including
        // skipped steps.
        GameLoop.Instance.UpdateStreamingAndAnimations();
    }

    void Update()
    {
        // The display size is refreshed before SetOrthographicPerfect and drawing, so a resized
        // window is used in the same frame.
        GameDisplay.Instance.ActualWidth = Game.Instance.MainCameraCamera.pixelWidth;
        GameDisplay.Instance.ActualHeight = Game.Instance.MainCameraCamera.pixelHeight;
        GameDisplay.Instance.SetOrthographicPerfect();
        InputHandling.Instance.CheckInput();
        GameDisplay.Instance.UpdateDisplay(true);
    }

    void OnGUI()
    {
        GUI.skin = CurrentSkin;
        // OnGUI runs once per GUI event, and this flag is true only during the Repaint event.
        Game.IsLastOnGUICallBeforeActualRepaint = Event.current.type == EventType.Repaint;
        InputHandling.Instance.CheckMouseInputFromGUI();
        if (ZenmevelGUIManager.Instance.ShouldRenderAnyGUI)
            GameDisplay.Instance.UpdateGUI(true);
        // The manager renders on every event, even when the board interface is skipped.
        ZenmevelGUIManager.Instance.Render();
        DelayedGUIText.DrawAll(GameDisplay.Instance.renderer);
        GameDisplay.Instance.DrawDebugText();
    }
}

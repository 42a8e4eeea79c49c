/*
 * Describes a themed backdrop read from the text resource Themes/<folder>/theme: six fixed
 * background tiles plus layers of positioned sprites, registered in static collections built by
 * ResetThemesList. Loading runs from LoadThemeImages or LoadOrReload through
 * LoadDetailsIfNotAlreadyLoaded into LoadDetailsFromLines. That method resets the theme, reloads
 * the tiles, parses colon-separated commands into layers and sprites, and finally gathers the
 * images into ThemeImages. Each frame, Update advances visible layers. Render then computes
 * AlignX/AlignY for the current display size and draws below-background layers, the tiles, and
 * above-background layers in that order, all tinted by the game-over colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layered background scene, made of background tiles and scrolling sprite layers
/// </summary>
public class GameTheme
{
    /// <summary>
    /// Size the theme art is laid out for; Render only shifts the scene when the display is smaller
    /// than THEME_WIDTH by THEME_HEIGHT.
    /// </summary>
    public const int THEME_WIDTH = 1280, THEME_HEIGHT = 768, THEME_MIN_WIDTH = 800, THEME_MIN_HEIGHT = 600, THEME_ICON_WIDTH = 180, THEME_ICON_HEIGHT = 48;

    /// <summary>
    /// Filled only by ResetThemesList and keyed by folder name. The dictionary also holds the
    /// title-menu theme, while ThemeList and InGameThemeList hold every other built-in theme.
    /// </summary>
    public static Dictionary<string, GameTheme> ThemeDictionary = new Dictionary<string, GameTheme>();
    public static List<GameTheme> ThemeList = new List<GameTheme>();
    public static List<GameTheme> InGameThemeList = new List<GameTheme>();
    public static GameTheme TitleMenu = null;

    public string ThemeFolder;
    public Alignment Alignment;
    public List<GameThemeLayer> Layers = new List<GameThemeLayer>();
    public GameImage BackgroundUpperLeft, BackgroundUpperCenter, BackgroundUpperRight, BackgroundLowerLeft, BackgroundLowerCenter, BackgroundLowerRight;
    public List<GameImage> ThemeImages = new List<GameImage>();

    /// <summary>
    /// Set before the asset is read, so a missing resource is not retried: later calls, including
    /// LoadOrReload, return without loading anything.
    /// </summary>
    private bool hasLoadedDetails = false;
    private string[] loadedLines = null; //just storing the lines from the load, so that we can do a live update on demand

    //Alignment values used to align the themes correctly
    public int AlignX, AlignY;

    /// <summary>
    /// Private, so instances come only from ResetThemesList, which also registers them in the
    /// static collections.
    /// </summary>
    private GameTheme(string ThemeFolder)
    {
        this.ThemeFolder = ThemeFolder;
    }

    /// <summary>
    /// Alignment falls back to Center when a theme file has no Alignment line, because
    /// LoadDetailsFromLines calls this first.
    /// </summary>
    public void Reset()
    {
        this.Layers.Clear();
        this.Alignment = Alignment.Center;
        this.ThemeImages.Clear();
    }

    public void LoadDetailsIfNotAlreadyLoaded()
    {
        if (this.hasLoadedDetails)
            return;
        this.hasLoadedDetails = true;

        // Resources.Load takes a path without extension under a Resources folder and returns null
        // when no such text asset exists.
        var asset = (TextAsset)Resources.Load("Themes/" + ThemeFolder + "/theme", typeof(TextAsset));
        if (asset == null)
            return;

        // The lines are kept so LoadOrReload can re-parse them without reading the resource again.
        this.loadedLines = asset.text.Split('\n');
        this.LoadDetailsFromLines(this.loadedLines);
    }

    /// <summary>
    /// Re-parses the cached lines after a successful load. Otherwise it performs the first load,
    /// which does nothing if a load was already tried and found no asset.
    /// </summary>
    public void LoadOrReload()
    {
        if (this.hasLoadedDetails && this.loadedLines != null)
        {
            this.LoadDetailsFromLines(loadedLines);
            return;
        }

        this.LoadDetailsIfNotAlreadyLoaded();
    }

    public void LoadDetailsFromLines(string[] Lines)
    {
        // Clearing first makes a reload replace rather than append, because every Layer and Sprite
        // line below adds to Layers or to a layer's Sprites.
        this.Reset();

        string ThemePath = "Themes/" + this.ThemeFolder + "/";

        // The six tiles are loaded by fixed names on every parse, independent of the file's
        // commands.
        this.BackgroundUpperLeft = Game.Instance.LoadImageRaw(ThemePath + "BackgroundUpperLeft", false, true);
        this.BackgroundUpperCenter = Game.Instance.LoadImageRaw(ThemePath + "BackgroundUpperCenter", false, true);
        this.BackgroundUpperRight = Game.Instance.LoadImageRaw(ThemePath + "BackgroundUpperRight", false, true);
        this.BackgroundLowerLeft = Game.Instance.LoadImageRaw(ThemePath + "BackgroundLowerLeft", false, true);
        this.BackgroundLowerCenter = Game.Instance.LoadImageRaw(ThemePath + "BackgroundLowerCenter", false, true);
        this.BackgroundLowerRight = Game.Instance.LoadImageRaw(ThemePath + "BackgroundLowerRight", false, true);

        var Split = new string[0];
        var Cmd = "";
        var Data = "";
        GameThemeLayer CurrentLayer = null;
        GameThemeSprite CurrentSprite = null;
        // Stays 0 until a Version line is read, so that line must come before any Layer or Sprite
        // line for the file to count as version 2 or later.
        var Version = 0;

        foreach (var CurLine in Lines)
        {
            // Lines without a colon are skipped. Of the rest, only the text between the first and
            // second colon is read as data, so a data value cannot itself contain a colon.
            if (CurLine.Length == 0 || CurLine.IndexOf(':') < 0)
                continue;
            Split = CurLine.Split(new[] { ':' });

            Cmd = Split[0];
            Data = Split[1];

            // Commands not matched below are ignored.
            switch (Cmd)
            {
                case "Version":
                    Version = Convert.ToInt32(Data);
                    break;
                case "Alignment":
                    this.Alignment = (Alignment)Convert.ToInt32(Data);
                    break;
                case "Layer":
                    // Layer data is visible|belowBackground|name|scrollDirection|scrollSpeed. The
                    // last two are optional and default to no scrolling and speed 0.
                    Split = Data.Split(new[] { '|' });
                    CurrentLayer = new GameThemeLayer(this);
                    CurrentLayer.IsVisible = Configuration.ReadBool(Split[0]);
                    CurrentLayer.IsDrawnBelowBackground = Configuration.ReadBool(Split[1]);
                    CurrentLayer.LayerName = Split[2];
                    if (Split.Length > 3)
                        CurrentLayer.ScrollDirection = (ScrollingDirection)Convert.ToInt32(Split[3]);
                    else
                        CurrentLayer.ScrollDirection = ScrollingDirection.None;
                    int CheckSpeed = 0;
                    if (Split.Length > 4)
                        CheckSpeed = Convert.ToInt32(Split[4]);
                    // Speeds are stored in tenths. A version 1 file gives whole pixels, so speed 3
                    // becomes raw 30, which ScrollSpeedRaw turns back into 3.0 per update; a
                    // version 2 file writes 30 directly.
                    if (Version < 2)
                        CheckSpeed *= 10; //VERY NECESSARY
                    CurrentLayer.ScrollSpeedRaw = CheckSpeed;
                    break;
                case "Sprite":
                    // Sprite fields read here: 0 image, 2 X, 3 Y, 4 layer index, 5 name, 9
                    // high-priority flag, 10 and 11 UV scroll direction and speed, 12 and 13
                    // flips, 14 rotation, 15 compressed keyframes, 16 alpha.
                    Split = Data.Split(new[] { '|' });
                    // The layer constructor adds itself to Layers, so this guarantees that index 0
                    // exists for sprites that give no layer index.
                    if (this.Layers.Count == 0)
                        new GameThemeLayer(this);

                    // A sprite joins the layer named by its index, not the one from the most
                    // recent Layer line. An index past the end makes the List indexer throw, which
                    // stops the parse.
                    if (Split.Length > 4)
                    {
                        CurrentLayer = this.Layers[Convert.ToInt32(Split[4])];
                    }
                    else
                        CurrentLayer = this.Layers[0];
                    // The sprite constructor adds the sprite to CurrentLayer.Sprites.
                    CurrentSprite = new GameThemeSprite(CurrentLayer);
                    CurrentSprite.SetImage(Split[0]);
                    CurrentSprite.LocationX = (FInt)Convert.ToInt32(Split[2]);
                    CurrentSprite.LocationY = (FInt)Convert.ToInt32(Split[3]);
                    if (Split.Length > 5)
                        CurrentSprite.SpriteName = Split[5];
                    if (Split.Length > 9)
                        CurrentSprite.IsHighPriorityLoad = Configuration.ReadBool(Split[9]);
                    if (Split.Length > 10)
                        CurrentSprite.UVScrollDirection = (ScrollingDirection)Convert.ToInt32(Split[10]);
                    else
                        CurrentSprite.UVScrollDirection = ScrollingDirection.None;
                    int CheckUVScrollSpeed = 0;
                    if (Split.Length > 11)
                        CheckUVScrollSpeed = Convert.ToInt32(Split[11]);
                    if (Version < 2)
                        CheckUVScrollSpeed *= 10; //VERY NECESSARY
                    CurrentSprite.UVScrollSpeedRaw = CheckUVScrollSpeed;
                    if (Split.Length > 12)
                        CurrentSprite.FlipTextureX = Configuration.ReadBool(Split[12]);
                    else
                        CurrentSprite.FlipTextureX = false;
                    if (Split.Length > 13)
                        CurrentSprite.FlipTextureY = Configuration.ReadBool(Split[13]);
                    else
                        CurrentSprite.FlipTextureY = false;
                    if (Split.Length > 14)
                        CurrentSprite.Rotation = Convert.ToInt32(Split[14]);
                    else
                        CurrentSprite.Rotation = 0;
                    if (Split.Length > 15 && Split[15].Length > 0)
                        CurrentSprite.Keyframing = Compressor.DecompressStringBZip(Split[15]);
                    else
                        CurrentSprite.Keyframing = String.Empty;
                    // Alpha is in thousandths, and 1000 is fully opaque.
                    if (Split.Length > 16)
                        CurrentSprite.AlphaInt = Convert.ToInt32(Split[16]);
                    else
                        CurrentSprite.AlphaInt = 1000;
                    break;
            }
        }

        // Guarantees at least one layer even for a file that contains no Layer or Sprite lines.
        if (this.Layers.Count == 0)
            new GameThemeLayer(this);

        // Runs after parsing so that the sprite images just loaded are included.
        this.FillThemeImages();
    }

    /// <summary>
    /// Tint applied to the whole scene. It is white during play or while a menu shows; once the
    /// game is over it is green for a victory, yellow for a loss flagged tutorial-friendly, and red
    /// for any other loss.
    /// </summary>
    public static Color GetBackgroundDiffuse()
    {
        Color BackgroundDiffuse = Color.white;

        if (Game.Instance.CurrentGameBoard != null && Game.Instance.GetIsOverallGameOver(false) && !Game.Instance.IsMenuShowing)
        {
            if (Game.Instance.CurrentGameBoard.IsVictory)
                BackgroundDiffuse = Color.green;
            else if (Game.Instance.CurrentGameBoard.HasTutorialFriendlyLoss)
                BackgroundDiffuse = Color.yellow;
            else
                BackgroundDiffuse = Color.red;
        }

        return BackgroundDiffuse;
    }

    public void Randomize()
    {
    }

    /// <summary>
    /// Updates the visible theme layers
    /// </summary>
    public void Update()
    {
        // Hidden layers neither scroll nor animate their sprites, since their Update is skipped.
        foreach (GameThemeLayer CheckLayer in this.Layers)
        {
            if (!CheckLayer.IsVisible)
                continue;
            CheckLayer.Update();
        }
    }

    public void Render(UnityRenderer R)
    {
        Color BackgroundDiffuse = GameTheme.GetBackgroundDiffuse();

        // Reset on every frame, so a display that grows back to full size gets a zero offset.
        this.AlignX = 0;
        this.AlignY = 0;

        //Handle actual alignment
        switch (Alignment)
        {
            // Horizontal offset: Center, N and S centre the art, and E, NE and SE pin its right
            // edge; any other alignment leaves 0, which keeps the left edge. With EffectiveWidth
            // 1000, Center gives -floor(280/2) = -140 and E gives -280. Displays at least
            // THEME_WIDTH wide get 0.
            case Alignment.Center:
            case Alignment.N:
            case Alignment.S:
                if (GameDisplay.Instance.EffectiveWidth < GameTheme.THEME_WIDTH)
                    AlignX = -(int)Math.Floor((double)(GameTheme.THEME_WIDTH - GameDisplay.Instance.EffectiveWidth) / 2);
                break;
            case Alignment.E:
            case Alignment.NE:
            case Alignment.SE:
                if (GameDisplay.Instance.EffectiveWidth < GameTheme.THEME_WIDTH)
                    AlignX = -(GameTheme.THEME_WIDTH - GameDisplay.Instance.EffectiveWidth);
                break;
        }

        switch (Alignment)
        {
            // Vertical offset follows the same rule: Center, E and W centre, S, SE and SW pin the
            // bottom edge, and others keep the top edge. EffectiveHeight 600 gives -84 when
            // centred and -168 at the bottom.
            case Alignment.Center:
            case Alignment.E:
            case Alignment.W:
                if (GameDisplay.Instance.EffectiveHeight < GameTheme.THEME_HEIGHT)
                    AlignY = -(int)Math.Floor((double)(GameTheme.THEME_HEIGHT - GameDisplay.Instance.EffectiveHeight) / 2);
                break;
            case Alignment.S:
            case Alignment.SE:
            case Alignment.SW:
                if (GameDisplay.Instance.EffectiveHeight < GameTheme.THEME_HEIGHT)
                    AlignY = -(GameTheme.THEME_HEIGHT - GameDisplay.Instance.EffectiveHeight);
                break;
        }

        Game.Instance.ThemeOffsetX = 0;
        Game.Instance.ThemeOffsetY = 0;

        GameThemeLayer HighlightedLayer = null;
        GameThemeSprite HighlightSprite = null;

        //Render layers below background
        foreach (GameThemeLayer CheckLayer in this.Layers)
        {
            // Below-background layers draw first and without the shake offset, so the tiles drawn
            // next cover them wherever the tiles are opaque.
            if (!CheckLayer.IsVisible || !CheckLayer.IsDrawnBelowBackground)
                continue;
            foreach (GameThemeSprite CheckSprite in CheckLayer.Sprites)
            {
                CheckSprite.Render(R, this.AlignX, this.AlignY, HighlightSprite == CheckSprite ? Color.yellow : HighlightedLayer == CheckLayer ? ColorMath.Pink : BackgroundDiffuse);
            }
        }

        int ShakeOffset = 0;
        if (GameDisplay.Instance.CurrentBackgroundShaker != null)
        {
            ShakeOffset = GameDisplay.Instance.CurrentBackgroundShaker.ShakeOffset;
        }

        // While shaking, the tiles shift sideways by ShakeOffset. Drawing the left column (or the
        // right one) once more unshifted fills the strip that the shift uncovers at that edge.
        if (ShakeOffset > 0)
        {
            if (this.BackgroundUpperLeft != null)
            {
                R.DrawImage(this.BackgroundUpperLeft, 0 + this.AlignX, 0 + this.AlignY, BackgroundDiffuse, ShaderType.Normal, 0, false);
            }
            if (this.BackgroundLowerLeft != null)
            {
                R.DrawImage(this.BackgroundLowerLeft, 0 + this.AlignX, 512 + this.AlignY, BackgroundDiffuse, ShaderType.Normal, 0, false);
            }
        }
        else if (ShakeOffset < 0)
        {
            if (this.BackgroundUpperRight != null)
            {
                R.DrawImage(this.BackgroundUpperRight, 1024 + this.AlignX, 0 + this.AlignY, BackgroundDiffuse, ShaderType.Normal, 0, false);
            }
            if (this.BackgroundLowerRight != null)
            {
                R.DrawImage(this.BackgroundLowerRight, 1024 + this.AlignX, 512 + this.AlignY, BackgroundDiffuse, ShaderType.Normal, 0, false);
            }
        }

        // Tiles shift horizontally only; OffsetY is 0 here.
        this.RenderBG(R, ShakeOffset, 0, ShaderType.Normal, BackgroundDiffuse);

        //Render layers above background
        foreach (GameThemeLayer CheckLayer in this.Layers)
        {
            // Above-background layers move with the shake so they stay lined up with the shifted
            // tiles.
            if (!CheckLayer.IsVisible || CheckLayer.IsDrawnBelowBackground)
                continue;
            foreach (GameThemeSprite CheckSprite in CheckLayer.Sprites)
            {
                CheckSprite.Render(R, this.AlignX + ShakeOffset, this.AlignY, HighlightSprite == CheckSprite ? Color.yellow : HighlightedLayer == CheckLayer ? ColorMath.Pink : BackgroundDiffuse);
            }
        }
    }

    /// <summary>
    /// Draws the 3 by 2 tile grid at x 0, 512 and 1024 and at y 0 and 512 from the aligned origin;
    /// null tiles are skipped.
    /// </summary>
    private void RenderBG(UnityRenderer R, int OffsetX, int OffsetY, ShaderType ShaderType, Color BackgroundDiffuse)
    {
        if (this.BackgroundUpperLeft != null)
        {
            R.DrawImage(this.BackgroundUpperLeft, 0 + this.AlignX + OffsetX, 0 + this.AlignY + OffsetY, BackgroundDiffuse, ShaderType, 0, false);
        }

        if (this.BackgroundUpperCenter != null)
        {
            R.DrawImage(this.BackgroundUpperCenter, 512 + this.AlignX + OffsetX, 0 + this.AlignY + OffsetY, BackgroundDiffuse, ShaderType, 0, false);
        }

        if (this.BackgroundUpperRight != null)
        {
            R.DrawImage(this.BackgroundUpperRight, 1024 + this.AlignX + OffsetX, 0 + this.AlignY + OffsetY, BackgroundDiffuse, ShaderType, 0, false);
        }

        if (this.BackgroundLowerLeft != null)
        {
            R.DrawImage(this.BackgroundLowerLeft, 0 + this.AlignX + OffsetX, 512 + this.AlignY + OffsetY, BackgroundDiffuse, ShaderType, 0, false);
        }

        if (this.BackgroundLowerCenter != null)
        {
            R.DrawImage(this.BackgroundLowerCenter, 512 + this.AlignX + OffsetX, 512 + this.AlignY + OffsetY, BackgroundDiffuse, ShaderType, 0, false);
        }

        if (this.BackgroundLowerRight != null)
        {
            R.DrawImage(this.BackgroundLowerRight, 1024 + this.AlignX + OffsetX, 512 + this.AlignY + OffsetY, BackgroundDiffuse, ShaderType, 0, false);
        }
    }

    //Fills the array of images that will need loaded
    public void FillThemeImages()
    {
        // The six tile slots are added even when null, so entries 0 to 5 always map to the tiles
        // in this order. Sprite images follow only when they are loaded.
        this.ThemeImages.Clear();
        this.ThemeImages.Add(this.BackgroundUpperLeft);
        this.ThemeImages.Add(this.BackgroundUpperCenter);
        this.ThemeImages.Add(this.BackgroundUpperRight);
        this.ThemeImages.Add(this.BackgroundLowerLeft);
        this.ThemeImages.Add(this.BackgroundLowerCenter);
        this.ThemeImages.Add(this.BackgroundLowerRight);

        GameImage CheckImage;
        foreach (GameThemeLayer CheckLayer in this.Layers)
        {
            foreach (GameThemeSprite CheckSprite in CheckLayer.Sprites)
            {
                CheckImage = CheckSprite.GetImage1();
                if (CheckImage != null)
                    this.ThemeImages.Add(CheckImage);
                CheckImage = CheckSprite.GetImage2();
                if (CheckImage != null)
                    this.ThemeImages.Add(CheckImage);
            }
        }

        // Creates the shared renderer if none exists yet.
        if (GameDisplay.Instance.renderer == null)
            GameDisplay.Instance.renderer = new UnityRenderer();
        GameDisplay.Instance.renderer.ActuallyDrawImages = false;
        GameDisplay.Instance.renderer.ActuallyDrawImages = true;
    }

    /// <summary>
    /// Only triggers the one-time detail load, which loads every tile and sprite image.
    /// </summary>
    public void LoadThemeImages(bool IsHighPriority)
    {
        this.LoadDetailsIfNotAlreadyLoaded();
    }

    public void UnloadThemeImages()
    {
    }

    //Resets the theme dictionary/lists to the built-in themes
    public static void ResetThemesList()
    {
        // Clearing first makes repeated calls rebuild the collections instead of duplicating
        // entries.
        ThemeDictionary.Clear();
        ThemeList.Clear();
        InGameThemeList.Clear();

        try
        {
            // Built-in folder names. The one named TitleMenu becomes the static TitleMenu theme
            // and is kept out of both lists.
            string[] ThemeDirs = new string[] { "FishingVillage", "TitleMenu" };

            string ThemeName = String.Empty;
            GameTheme LoadedTheme;
            foreach (var CurDir in ThemeDirs)
            {
                // GetFileName returns these plain names unchanged, and the result becomes the
                // folder under Themes/ used for every resource path.
                ThemeName = System.IO.Path.GetFileName(CurDir);
                LoadedTheme = new GameTheme(ThemeName);
                ThemeDictionary[LoadedTheme.ThemeFolder] = LoadedTheme;
                if (CurDir == "TitleMenu")
                    TitleMenu = LoadedTheme;
                else
                {
                    ThemeList.Add(LoadedTheme);
                    InGameThemeList.Add(LoadedTheme);
                }

                // Each theme is parsed and its images loaded at once. An exception anywhere ends
                // the loop, leaving the collections holding the themes registered so far.
                LoadedTheme.LoadThemeImages(true);
            }
        }
        catch (Exception) { }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A basic data and display container that allows for a singleton of each block color 
/// </summary>
[Serializable]
public class BlockColor
{
	/// <summary>
	/// The first ID in a list of special colors
	/// </summary>
	public const int FIRST_EXTENDED_COLOR = 7; //We have special Sun and Moon colors at 7 and 8 

	/// <summary>
	/// The ID of the special Sun color
	/// </summary>
	public const int COLOR_SUN = 7; 

	/// <summary>
	/// The ID of the special Moon color
	/// </summary>
	public const int COLOR_MOON = 8;

	/// <summary>
	/// The maximum valid value in the range of IDs for BlockColors. Individual IDs are strictly traversed during drawing and other operations. Changing this may result in odd behavior or failure to load content
	/// </summary>
	public const int MAX_COLOR_INDEX = 8; 

	/// <summary>
	/// The count of all color IDs for non-special colors
	/// </summary>
	public const int STANDARD_COLOR_COUNT = 6;

	/// <summary>
	/// The minimum number of distinct colors allowed.
	/// </summary>
	public const int MINIMUM_ALLOWED_DISTINCT_COLORS = 1;
    
    /// <summary>
    /// The color that opposes this color
    /// </summary>
	public BlockColor OpposingColor;

    /// <summary>
    /// This color's ID
    /// </summary>
	public int ColorIndex = 0;

    /// <summary>
    /// The color ID that this color emits
    /// </summary>
	public int EmitsColorIndex = 0;

    /// <summary>
    /// A boolean representing if this color matches all other colors
    /// </summary>
	public bool MatchesAll = false;

    /// <summary>
    /// Base Unity color value of this color's lightest state 
    /// </summary>
	public Color RawColorLight = ColorMath.AlmostWhite;
    /// <summary>
    /// Base Unity color value of this color's darkest state 
    /// </summary>
	public Color RawColorDark = ColorMath.AlmostBlack;

    /// <summary>
    /// The up-facing image for this color
    /// </summary>    
	public GameImage blockImageUp;

    /// <summary>
    /// The down-facing image for this color
    /// </summary>
	public GameImage blockImageDown;

    /// <summary>
    /// The left-facing image for this color
    /// </summary>
	public GameImage blockImageLeft;

    /// <summary>
    /// The right-facing image for this color
    /// </summary>
	public GameImage blockImageRight;

    /// <summary>
    /// The up and down-facing image for this color
    /// </summary>
	public GameImage blockImageUpDown;

    /// <summary>
    /// The left and right-facing image for this color
    /// </summary>
	public GameImage blockImageLeftRight;

    /// <summary>
    /// The stream image for this color
    /// </summary>
	public GameImage streamImage;

    /// <summary>
    /// The shader used to draw the stream image for this color
    /// </summary>
    public ShaderType streamImageShader = ShaderType.Additive;

    /// <summary>
    /// The overlay animator for this color
    /// </summary>
	public GameImageAnimator OverlayAnimator;

	[NonSerialized]
	private List<GameImage> OverlayAnimation = new List<GameImage>();

    /// <summary>
    /// A list of sound effects for chains of this color. The minmum index is 2, and the max is 20. The value of the index is the min chain size to activate that sound effect.
    /// </summary>
	public GameSoundGroup[] ChainSounds = new GameSoundGroup[21]; 

    /// <summary>
    /// A list of music stinger sounds for fanafares of this color. The minimum index is 1, and the max is 5. The value of the index is the stream chain count required to play this fanfare
    /// </summary>
	public GameSoundGroup[] FanfareSounds = new GameSoundGroup[6]; 

    /// <summary>
    /// Does this color have all of its assets rendered for the AvailablePalette object class? Set to false when temporary new colors are added to the color scheme
    /// </summary>
	public bool HasRenderedForPalette;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ColorIndex">The color ID that this should represent</param>
    public BlockColor(int ColorIndex)
    {
        // The constructor sets EmitsColorIndex and SoundIndex from ColorIndex first; only the Sun
        // and Moon cases below change them.
        this.ColorIndex = ColorIndex;
        EmitsColorIndex = ColorIndex;
        int SoundIndex = this.ColorIndex;

        // Only indexes above STANDARD_COLOR_COUNT (6) are special. Index 0 matches no case in
        // either switch, so it keeps the AlmostWhite/AlmostBlack defaults, and so do Sun and Moon.
        if(this.ColorIndex > STANDARD_COLOR_COUNT)
        {
            switch (this.ColorIndex)
            {
                case COLOR_SUN:
                    // Sun has no sound folder of its own and loads the sounds of color 6
                    // ("Block6/...").
                    SoundIndex = 6;
                    // Sun and Moon emit each other, while every other color emits itself.
                    EmitsColorIndex = COLOR_MOON;
                    break;
                case COLOR_MOON:
                    // Moon loads the sounds of color 4 ("Block4/...").
                    SoundIndex = 4;
                    EmitsColorIndex = COLOR_SUN;
                    break;
            }
        }
        else
        {
            switch (this.ColorIndex)
            {
                case 1:
                    RawColorLight = ColorMath.FromRGB(216, 84, 84);
                    RawColorDark = ColorMath.FromRGB(134, 34, 34);
                    break;
                case 2:
                    RawColorLight = ColorMath.FromRGB(130, 200, 192);
                    RawColorDark = ColorMath.FromRGB(74, 114, 109);
                    break;
                case 3:
                    RawColorLight = ColorMath.FromRGB(80, 219, 51);
                    RawColorDark = ColorMath.FromRGB(0, 116, 28);
                    break;
                case 4:
                    RawColorLight = ColorMath.FromRGB(217, 142, 217);
                    RawColorDark = ColorMath.FromRGB(162, 73, 141);
                    break;
                case 5:
                    RawColorLight = ColorMath.FromRGB(86, 193, 255);
                    RawColorDark = ColorMath.FromRGB(6, 102, 181);
                    break;
                case 6:
                    RawColorLight = ColorMath.FromRGB(242, 242, 121);
                    RawColorDark = ColorMath.FromRGB(135, 127, 35);
                    break;
            }
        }

        // The stream image path uses the real ColorIndex, not SoundIndex, so Sun loads
        // "Streams/7".
        streamImage = Game.Instance.LoadImage("Streams/" + this.ColorIndex, true);

        string SoundLocation = "";
        // A slot is filled only if its key is loaded, so a missing file leaves it null, and slots
        // 0 and 1 are always null. With SoundIndex 6 and i = 3 the key is "Block6/Chain3".
        for(int i = 2; i <= 20; i ++)
        {
            SoundLocation = "Block" + SoundIndex + "/Chain" + i;
            if(Game.Instance.Sounds.ContainsKey(SoundLocation))
            {
                ChainSounds[i] = Game.Instance.Sounds[SoundLocation];
            }
        }

        // Slot 0 of FanfareSounds is never filled.
        for (int i = 1; i <= 5; i++)
        {
            SoundLocation = "Block" + SoundIndex + "/Fanfare" + i;
            if (Game.Instance.Sounds.ContainsKey(SoundLocation))
            {
                FanfareSounds[i] = Game.Instance.Sounds[SoundLocation];
            }
        }

		// Index 0 is the only color that matches every other color.
		if(ColorIndex == 0)
		{
			MatchesAll = true;
		}
		
		// This call must come after ColorIndex is set, because Update builds every asset path from
		// it.
		Update(true);
    }

    /// <summary>
    /// The master list of all possible BlockColors
    /// </summary>
	public static List<BlockColor> AllColors = new List<BlockColor>();

    /// <summary>
    /// Reload this color's direction images and overlay animation.
    /// </summary>
    /// <param name="ForceUpdate">Update regardless of dirty state</param>
	public void Update(bool ForceUpdate)
	{
		// Update(false) does nothing, so assets are reloaded only on request.
		if(ForceUpdate)
		{				
			string FromFolder = "CoreBlockStyles/Organic/" + ColorIndex;
            // Colors 1 to 6 and 0 read "CoreBlockStyles/Organic/<index>", and Sun and Moon read
            // their own folders.
            if (ColorIndex > STANDARD_COLOR_COUNT)
            {
                switch (ColorIndex)
                {
                    case COLOR_SUN:
                        FromFolder = "SpecialBlocks/Sun";
                        break;
                    case COLOR_MOON:
                        FromFolder = "SpecialBlocks/Moon";
                        break;
                }
            }
            blockImageUp = Game.Instance.LoadImageRaw("Images/" + FromFolder + "/DirectionUp", true);
            blockImageDown = Game.Instance.LoadImageRaw("Images/" + FromFolder + "/DirectionDown", true);
            blockImageLeft = Game.Instance.LoadImageRaw("Images/" + FromFolder + "/DirectionLeft", true);
            blockImageRight = Game.Instance.LoadImageRaw("Images/" + FromFolder + "/DirectionRight", true);
            blockImageUpDown = Game.Instance.LoadImageRaw("Images/" + FromFolder + "/DirectionUpDown", true);
            blockImageLeftRight = Game.Instance.LoadImageRaw("Images/" + FromFolder + "/DirectionLeftRight", true);

			// The list is cleared first so that a second Update does not append a second copy of
			// the frames.
			OverlayAnimation.Clear();
			// The overlay path adds "Overlay" with no separator and no "Images/" prefix, for
			// example "CoreBlockStyles/Organic/3Overlay" or "SpecialBlocks/SunOverlay".
			Game.Instance.FillAnimationList(OverlayAnimation, FromFolder + "Overlay", true);
			OverlayAnimator = Game.Instance.LoadAnimator(FromFolder + "Overlay", OverlayAnimation, true);
		}
    }

    /// <summary>
    /// Get an image for this color based on its direction
    /// </summary>
    /// <param name="Direction">The direction to use in image selection</param>
    /// <returns>Returns the specified image</returns>
	public GameImage GetImageForDirection(BlockDirection Direction)
	{
		if(Direction == BlockDirection.Up)
		{
			return blockImageUp;
		}
		else if(Direction == BlockDirection.Right)
		{
			return blockImageRight;
		}
		else if(Direction == BlockDirection.Down)
		{
			return blockImageDown;
		}
		else if(Direction == BlockDirection.Left)
		{
			return blockImageLeft;
		}
		else if(Direction == BlockDirection.UpDown)
		{
			return blockImageUpDown;
		}
		else if(Direction == BlockDirection.LeftRight)
		{
			return blockImageLeftRight;
		}
		// Any other value, such as BlockDirection.Length, gets null.
		return null;
	}

    /// <summary>
    /// Get a color name for display paired with this color
    /// </summary>
    /// <returns>Returns the localized name</returns>
	public string ColorName()
	{
		// For color 3 the key is "BlockColor_3".
		return Language.Current.GetValue("BlockColor_" + ColorIndex);
	}

    /// <summary>
    /// Get a tooltip associated with this color. Used currently for colors that match or emit.
    /// </summary>
    /// <returns></returns>
	public string GetColorTooltip()
	{
		return Language.Current.GetValue("BlockColor_" + ColorIndex + "_ToolTip");
	}

    /// <summary>
    /// Create and build each BlockColor instance
    /// </summary>
	public static void LoadAll()
	{
		// The list is cleared so that calling LoadAll again rebuilds it instead of appending to
		// it.
		AllColors.Clear();

		// Colors are added in index order, so AllColors[i].ColorIndex == i. The Sun and Moon
		// lookups below rely on this.
		int CurrentIndex = 0;
		BlockColor MatchesAll = new BlockColor(CurrentIndex);
		AllColors.Add(MatchesAll);
		CurrentIndex ++;
		// Each pass creates an opposing pair: 1/2, 3/4 and 5/6. STANDARD_COLOR_COUNT must
		// therefore stay even, or the last pass runs past it. Color 0 gets no OpposingColor.
		while (CurrentIndex <= STANDARD_COLOR_COUNT)
		{
			BlockColor Color1 = new BlockColor(CurrentIndex); CurrentIndex++;
			BlockColor Color2 = new BlockColor(CurrentIndex); CurrentIndex++;
			Color1.OpposingColor = Color2;
			Color2.OpposingColor = Color1;

			AllColors.Add(Color1);
			AllColors.Add(Color2);
		}

		// With CurrentIndex at 7 after the pairs, this loop creates 7 (Sun) and 8 (Moon).
		while (CurrentIndex <= FIRST_EXTENDED_COLOR + 1)
		{
			BlockColor ColorX = new BlockColor(CurrentIndex); CurrentIndex++;
			AllColors.Add(ColorX);
		}
		AllColors[COLOR_SUN].OpposingColor = AllColors[COLOR_MOON];
		AllColors[COLOR_MOON].OpposingColor = AllColors[COLOR_SUN];
	}
}

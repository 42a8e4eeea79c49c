/*
 * Holds the scene pieces a theme file creates. A layer owns an ordered list of sprites and can
 * scroll them all in one direction as a looping strip. A sprite owns one loaded image with its
 * position, alpha, flips, rotation, optional texture (UV) scrolling and optional keyframe
 * animation. Both constructors add the new object to its owner's list, so creating one is enough
 * to register it. Each frame the layer's Update moves positions and then calls every sprite's
 * Update; Render then draws each sprite at its position plus the offsets it is given.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameThemeLayer
{
    public bool IsVisible = true;
    public GameTheme Theme;
    public bool IsDrawnBelowBackground;
    public List<GameThemeSprite> Sprites = new List<GameThemeSprite>();
    public ScrollingDirection ScrollDirection;
    public string LayerName = string.Empty;
    /// <summary>
    /// Speeds are stored in tenths of a pixel, and the setter keeps the internal fixed-point value
    /// in step.
    /// </summary>
    private int scrollSpeedRaw;
    private FInt scrollSpeedInternal = Mat.Zero;
    /// <summary>
    /// Wrap points for the looping scroll, worked out once from the sprites' positions: a sprite
    /// that passes ScrollingLoopsFrom is moved to ScrollingLoopsTo, keeping its overshoot.
    /// </summary>
    private FInt ScrollingLoopsTo = Mat.Zero;
    private FInt ScrollingLoopsFrom = Mat.Zero;
    private bool HasFoundScrollingLoopsTo = false;
    /// <summary>
    /// Once true it stays true, so the image-size scan below runs only until every sprite reports a
    /// size.
    /// </summary>
    private bool AllScrollingSpritesLoaded = false;

    public GameThemeLayer(GameTheme Theme)
    {
        this.Theme = Theme;
        // Because the layer registers itself here, callers can create one with a bare new
        // expression.
        this.Theme.Layers.Add(this);
    }

    public int ScrollSpeedRaw
    {
        get { return this.scrollSpeedRaw; }
        set
        {
            this.scrollSpeedRaw = value;
            // For example, raw 25 gives 2.5 pixels per update; raw 0 or less means the layer does
            // not scroll.
            this.scrollSpeedInternal = ((FInt)value) / (FInt)10;
        }
    }

    // Updates the theme layer
    public void Update()
    {
        // Scrolling needs both a direction and a positive speed; sprite Update still runs below in
        // either case.
        if (this.ScrollDirection != ScrollingDirection.None && this.scrollSpeedInternal > Mat.Zero)
        {
            // The wrap points depend on image sizes, so scrolling waits until every sprite's
            // ImageSize is nonzero. An image that never reports a width keeps the whole layer
            // still.
            if (!this.AllScrollingSpritesLoaded)
            {
                this.AllScrollingSpritesLoaded = true;
                foreach (GameThemeSprite CheckSprite in this.Sprites)
                {
                    if (CheckSprite.ImageSize == 0)
                        this.AllScrollingSpritesLoaded = false;
                }
            }

            if (this.AllScrollingSpritesLoaded)
            {
                //Set Scrolling loop points
                switch (this.ScrollDirection)
                {
                    // Up: the wrap target is the largest starting Y and the threshold the
                    // smallest. ImageSize, an image width, serves as each sprite's extent on this
                    // axis too.
                    case ScrollingDirection.Up:
                        if (!this.HasFoundScrollingLoopsTo)
                        {
                            this.ScrollingLoopsTo = (FInt)(-10000);
                            this.ScrollingLoopsFrom = (FInt)10000;
                            foreach (GameThemeSprite CheckSprite in this.Sprites)
                            {
                                if (CheckSprite.LocationY > this.ScrollingLoopsTo)
                                    this.ScrollingLoopsTo = CheckSprite.LocationY;
                                if (CheckSprite.LocationY < this.ScrollingLoopsFrom)
                                    this.ScrollingLoopsFrom = CheckSprite.LocationY;
                            }
                            this.HasFoundScrollingLoopsTo = true;
                        }

                        // For example, two 512-high sprites at Y 0 and 512 with speed 2 give
                        // LoopsTo 512 and LoopsFrom 0. When the first reaches Y -514 its bottom
                        // edge is at -2, so it moves to 512 - 2 = 510, directly under the second
                        // one, now at -2, which keeps the strip seamless.
                        foreach (GameThemeSprite CheckSprite in this.Sprites)
                        {
                            CheckSprite.LocationY -= this.scrollSpeedInternal;
                            if (CheckSprite.LocationY + CheckSprite.ImageSize < this.ScrollingLoopsFrom)
                                CheckSprite.LocationY = this.ScrollingLoopsTo + (CheckSprite.LocationY + CheckSprite.ImageSize - this.ScrollingLoopsFrom); //adjust appropriately 
                        }
                        break;
                    // Left mirrors Up on the X axis with the same wrap rule.
                    case ScrollingDirection.Left:
                        if (!this.HasFoundScrollingLoopsTo)
                        {
                            this.ScrollingLoopsTo = (FInt)(-10000);
                            this.ScrollingLoopsFrom = (FInt)10000;
                            foreach (GameThemeSprite CheckSprite in this.Sprites)
                            {
                                if (CheckSprite.LocationX > this.ScrollingLoopsTo)
                                    this.ScrollingLoopsTo = CheckSprite.LocationX;
                                if (CheckSprite.LocationX < this.ScrollingLoopsFrom)
                                    this.ScrollingLoopsFrom = CheckSprite.LocationX;
                            }
                            this.HasFoundScrollingLoopsTo = true;
                        }

                        foreach (GameThemeSprite CheckSprite in this.Sprites)
                        {
                            CheckSprite.LocationX -= this.scrollSpeedInternal;
                            if (CheckSprite.LocationX + CheckSprite.ImageSize < this.ScrollingLoopsFrom)
                                CheckSprite.LocationX = this.ScrollingLoopsTo + (CheckSprite.LocationX + CheckSprite.ImageSize - this.ScrollingLoopsFrom); //adjust appropriately 
                        }
                        break;
                    // Down: the wrap target is the smallest starting Y and the threshold the
                    // largest bottom edge (Y plus ImageSize). A sprite wraps once its top passes
                    // that edge, keeping the overshoot.
                    case ScrollingDirection.Down:
                        if (!this.HasFoundScrollingLoopsTo)
                        {
                            this.ScrollingLoopsTo = (FInt)10000;
                            this.ScrollingLoopsFrom = (FInt)(-10000);
                            foreach (GameThemeSprite CheckSprite in this.Sprites)
                            {
                                if (CheckSprite.LocationY < this.ScrollingLoopsTo)
                                    this.ScrollingLoopsTo = CheckSprite.LocationY;
                                if (CheckSprite.LocationY + CheckSprite.ImageSize > this.ScrollingLoopsFrom)
                                    this.ScrollingLoopsFrom = CheckSprite.LocationY + CheckSprite.ImageSize;
                            }
                            this.HasFoundScrollingLoopsTo = true;
                        }

                        // For example, with 512-high sprites at Y 0 and 512, LoopsFrom is 1024. At
                        // speed 2 the second sprite passes it at Y 1026 and returns to 0 + 2 = 2,
                        // directly above the first one, now at 514.
                        foreach (GameThemeSprite CheckSprite in this.Sprites)
                        {
                            CheckSprite.LocationY += this.scrollSpeedInternal;
                            if (CheckSprite.LocationY > this.ScrollingLoopsFrom)
                                CheckSprite.LocationY = this.ScrollingLoopsTo + (CheckSprite.LocationY - this.ScrollingLoopsFrom); //adjust appropriately 
                        }
                        break;
                    // Right mirrors Down on the X axis.
                    case ScrollingDirection.Right:
                        if (!this.HasFoundScrollingLoopsTo)
                        {
                            this.ScrollingLoopsTo = (FInt)10000;
                            this.ScrollingLoopsFrom = (FInt)(-10000);
                            foreach (GameThemeSprite CheckSprite in this.Sprites)
                            {
                                if (CheckSprite.LocationX < this.ScrollingLoopsTo)
                                    this.ScrollingLoopsTo = CheckSprite.LocationX;
                                if (CheckSprite.LocationX + CheckSprite.ImageSize > this.ScrollingLoopsFrom)
                                    this.ScrollingLoopsFrom = CheckSprite.LocationX + CheckSprite.ImageSize;
                            }
                            this.HasFoundScrollingLoopsTo = true;
                        }

                        foreach (GameThemeSprite CheckSprite in this.Sprites)
                        {
                            CheckSprite.LocationX += this.scrollSpeedInternal;
                            if (CheckSprite.LocationX > this.ScrollingLoopsFrom)
                                CheckSprite.LocationX = this.ScrollingLoopsTo + (CheckSprite.LocationX - this.ScrollingLoopsFrom); //adjust appropriately 
                        }
                        break;
                }
            }
        }
        // Runs even for layers that are not scrolling or are still loading, so UV scrolling and
        // keyframes keep advancing.
        foreach (GameThemeSprite CheckSprite in this.Sprites)
            CheckSprite.Update();
    }
}

/// <summary>
/// A positioned image inside a layer. Its position is fixed-point so that fractional scroll speeds
/// accumulate from frame to frame.
/// </summary>
public class GameThemeSprite
{
    public GameThemeLayer Layer;
    public string SpriteName = string.Empty;
    public FInt LocationX = Mat.Zero;
    public FInt LocationY = Mat.Zero;
    private GameImage Image1;
    private GameImage Image2;
    /// <summary>
    /// Kept in step with alphaInt by the AlphaInt setter. Render skips the sprite at 0 or below and
    /// blends the tint when the value is below 1.
    /// </summary>
    private float alphaFloat = 1;
    private int alphaInt = 1000;
    public bool IsHighPriorityLoad;
    public string Keyframing = string.Empty;
    public ScrollingDirection UVScrollDirection;
    public bool FlipTextureX;
    public bool FlipTextureY;
    public int Rotation;
    public KeyframeAnimation KeyframeAnimation;
    private int uvScrollSpeedRaw;
    private FInt uvScrollSpeedInternal = Mat.Zero;
    public FInt UVX = Mat.Zero;
    public FInt UVY = Mat.Zero;
    public bool UseUV;
    /// <summary>
    /// Click area in screen coordinates. All zeros means it is not yet set, and the Bounds getter
    /// then fills it lazily.
    /// </summary>
    private ZenmevelRectangle bounds = ZenmevelRectangle.Create(0, 0, 0, 0);
    private bool boundsHaveBeenInitialized = false;
    private string imageName = string.Empty;
    /// <summary>
    /// Width of the last loaded image, kept so that ImageSize and the bounds still have a size when
    /// Image1 is null.
    /// </summary>
    private int imageSize = 0;

    public GameThemeSprite(GameThemeLayer Layer)
    {
        this.Layer = Layer;
        this.Layer.Sprites.Add(this);
    }

    public int AlphaInt
    {
        get { return this.alphaInt; }
        set
        {
            this.alphaInt = value;
            // For example, 500 gives 0.5, half transparent, and 1000 is opaque.
            this.alphaFloat = this.alphaInt / 1000f;
        }
    }

    public int UVScrollSpeedRaw
    {
        get { return this.uvScrollSpeedRaw; }
        set
        {
            this.uvScrollSpeedRaw = value;
            // Also in tenths: raw 15 moves the texture 1.5 texels per update.
            this.uvScrollSpeedInternal = ((FInt)value) / (FInt)10;
        }
    }

    /// <summary>
    /// Sets location, as well as the clickable bounds of this sprite (if it has an image)
    /// </summary>
    /// <param name="NewLocation"></param>
    public void SetLocationFromCursor(ZenmevelPoint NewLocation)
    {
        this.SetLocationFromCursor((FInt)NewLocation.X, (FInt)NewLocation.Y);
    }

    /// <summary>
    /// Sets location, as well as the clickable bounds of this sprite (if it has an image)
    /// </summary>
    /// <param name="X"></param>
    /// <param name="Y"></param>
    public void SetLocationFromCursor(FInt X, FInt Y)
    {
        // Skips the work when the position is unchanged, but only after the first call, so the
        // bounds are always filled at least once.
        if (this.LocationX == X && this.LocationY == Y && this.boundsHaveBeenInitialized)
            return;
        this.LocationX = X;
        this.LocationY = Y;
        // Unlike LocationX/Y, the bounds include the theme's current alignment, so they match
        // where Render draws the sprite. They go stale if the alignment changes without another
        // call.
        this.bounds.X = X.IntValue + Layer.Theme.AlignX;
        this.bounds.Y = Y.IntValue + Layer.Theme.AlignY;
        // A known image size gives a square area; otherwise the image's own width and height are
        // used, widened by Image2 placed side by side.
        if (this.imageSize > 0)
        {
            this.bounds.Width = this.imageSize;
            this.bounds.Height = this.imageSize;
        }
        else if (this.Image1 != null)
        {
            this.bounds.Width = this.Image1.Width;
            this.bounds.Height = this.Image1.Height;
            if (this.Image2 != null)
                this.bounds.Width += this.Image2.Width;
        }
        this.boundsHaveBeenInitialized = true;
    }

    public GameImage GetImage1()
    {
        return this.Image1;
    }

    public GameImage GetImage2()
    {
        return this.Image2;
    }

    public ZenmevelRectangle Bounds
    {
        get
        {
            // All-zero bounds count as unset and are filled from the position without alignment. A
            // sprite at 0,0 with no image is therefore recomputed on every read.
            if (this.bounds.X == 0 && this.bounds.Y == 0 && this.bounds.Width == 0 && this.bounds.Height == 0)
            {
                this.bounds.X = this.LocationX.IntValue;
                this.bounds.Y = this.LocationY.IntValue;
                if (this.Image1 != null)
                {
                    this.bounds.Width = this.Image1.Width;
                    this.bounds.Height = this.Image1.Height;
                    if (this.Image2 != null)
                        this.bounds.Width += this.Image2.Width;
                }
            }
            return this.bounds;
        }
    }

    public string ImageName
    {
        get
        {
            return this.imageName;
        }
    }

    public int ImageSize
    {
        get
        {
            // The layer scrolling code uses Image1's width as the sprite's size on both axes.
            if (this.Image1 != null)
                return this.Image1.Width;
            return this.imageSize;
        }
    }

    public void SetImage(string ImageName)
    {
        // Setting the same name returns early, so setting an image again does not reload it.
        if (this.imageName == ImageName)
            return;
        this.imageName = ImageName;
        // Captures the previous image's width before Image1 is replaced; with an empty name, this
        // is the value that is kept.
        this.imageSize = this.ImageSize;
        if (this.imageName != string.Empty)
        {
            // The path is built from the owning theme's folder, so the sprite must already belong
            // to a layer of a theme before this is called.
            this.Image1 = Game.Instance.LoadImageRaw("Themes/" + this.Layer.Theme.ThemeFolder + "/" + ImageName, true, this.IsHighPriorityLoad);
            this.imageSize = this.Image1.Width;
        }
        else
            this.Image1 = null;
    }

    public void Update()
    {
        //Update UV offset if we're scrolling
        if (this.UVScrollDirection != ScrollingDirection.None && this.Image1 != null && this.uvScrollSpeedInternal > Mat.Zero && this.Image1.Height > 0 && this.Image1.Width > 0)
        {
            // Once set, UseUV stays true, so Render keeps using the UV path even if scrolling
            // later stops.
            this.UseUV = true;
            switch (this.UVScrollDirection)
            {
                // For example, with Height 256, UVY 1 and speed 3, UVY becomes -2 and wraps to
                // 254. The positive-size check above keeps these wrap loops finite.
                case ScrollingDirection.Up:
                    this.UVY -= this.uvScrollSpeedInternal;
                    //hardcore looping, to avoid divide by 0 problems if we've got significant speed but a small size
                    while (this.UVY < 0)
                        this.UVY = this.Image1.Height + this.UVY;
                    break;
                case ScrollingDirection.Left:
                    this.UVX -= this.uvScrollSpeedInternal;
                    //hardcore looping, to avoid divide by 0 problems if we've got significant speed but a small size
                    while (this.UVX < 0)
                        this.UVX = this.Image1.Width + this.UVX;
                    break;
                case ScrollingDirection.Down:
                    this.UVY += this.uvScrollSpeedInternal;
                    //hardcore looping, to avoid divide by 0 problems if we've got significant speed but a small size
                    while (this.UVY > this.Image1.Height)
                        this.UVY -= this.Image1.Height;
                    break;
                case ScrollingDirection.Right:
                    this.UVX += this.uvScrollSpeedInternal;
                    //hardcore looping, to avoid divide by 0 problems if we've got significant speed but a small size
                    while (this.UVX > this.Image1.Width)
                        this.UVX -= this.Image1.Width;
                    break;
            }
        }
        // The first Update only builds the animation from the keyframe text; it starts advancing
        // on the next call.
        if (this.Keyframing != string.Empty)
        {
            if (this.KeyframeAnimation == null)
                this.KeyframeAnimation = new KeyframeAnimation(this.Keyframing, this.Layer.LayerName + ": " + this.SpriteName);
            else
                this.KeyframeAnimation.FixedTimingUpdate();
        }
    }

    // handles the rendering of the theme sprites
    public void Render(UnityRenderer R, int OffsetX, int OffsetY, Color Diffuse)
    {
        // Nothing is drawn without an image, in the keyframe and UV cases as well.
        if (this.Image1 != null)
        {
            if (this.alphaFloat <= 0)
                return;
            if (this.alphaFloat < 1)
                Diffuse = ColorMath.FromAlphaAndColor(Diffuse, this.alphaFloat);

            // The keyframe path is used only once the animation exists and has a frame list.
            // Before the first sprite Update the animation is null, so the plain path draws the
            // sprite.
            if (this.KeyframeAnimation != null && this.KeyframeAnimation.FullFramesList != null)
            {
                // Render the sprite with keyframe animation either as UV or not as UV
                if (this.UseUV)
                {
                    R.DrawImageWithKeyframeAnimation(this.Image1, this.UVX.IntValue, this.UVY.IntValue, this.Image1.Width, this.Image1.Height, this.KeyframeAnimation,
                    this.LocationX.ToFloatNonSim() + OffsetX, this.LocationY.ToFloatNonSim() + OffsetY, Diffuse, ShaderType.Normal, this.Rotation, 1f, this.FlipTextureX, this.FlipTextureY, false, UVUseType.ExtendedStretched);
                }
                else
                {
                    R.DrawImageWithKeyframeAnimation(this.Image1, 0, 0, this.Image1.Width, this.Image1.Height, this.KeyframeAnimation, this.LocationX.ToFloatNonSim() + OffsetX, this.LocationY.ToFloatNonSim() + OffsetY, Diffuse, ShaderType.Normal, this.Rotation, 1f, this.FlipTextureX, this.FlipTextureY, false, UVUseType.Basic);
                }
            }
            else
            {
                // Render the sprite as UV or not as UV
                if (this.UseUV)
                    R.DrawUVImage(this.Image1, this.LocationX.IntValue + OffsetX, this.LocationY.IntValue + OffsetY, this.UVX.IntValue, this.UVY.IntValue, this.Image1.Width, this.Image1.Height, Diffuse, ShaderType.Normal, this.Rotation, this.FlipTextureX, this.FlipTextureY, this.uvScrollSpeedInternal > Mat.Zero || this.Rotation != 0);
                else
                    R.DrawImage(this.Image1, this.LocationX.IntValue + OffsetX, this.LocationY.IntValue + OffsetY, Diffuse, ShaderType.Normal, this.Rotation, this.FlipTextureX, this.FlipTextureY, this.Rotation != 0);
            }
        }
    }

    //Draws the sprite's image bounds as a border
    public void RenderBorder(UnityRenderer R, int OffsetX, int OffsetY, Color BorderColor)
    {
        // The border uses only Image1's size and no theme alignment beyond the offsets passed in.
        if (this.Image1 != null)
            GameDisplay.Instance.RenderZenmevelRectangle(this.LocationX.IntValue + OffsetX, this.LocationY.IntValue + OffsetY, this.Image1.Width, this.Image1.Height, 1.5f, BorderColor);
    }
}

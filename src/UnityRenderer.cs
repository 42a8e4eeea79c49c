/*
 * Turns draw requests given in top-down pixel coordinates into Unity transform matrices and queues
 * them as pooled DelayedRenderer entries. Text goes either straight to Unity's immediate GUI or
 * into pooled DelayedGUIText entries. Most image paths share one sequence: reject a missing image,
 * texture, material or sprite, or return early when ActuallyDrawImages is off; optionally multiply
 * by RenderScale; add EffectiveLeft/EffectiveTop; flip Y against ActualHeight; add the platform
 * half-pixel offset; optionally rotate about a pivot; then build a TRS matrix. Reset copies the
 * viewport values from GameDisplay, and until it runs both the offsets and ZDepth stay zero. The
 * PossiblyScaledFromBase wrappers scale coordinates and add BaseX/BaseY before they delegate.
 */
using Zenmevel.Universal;
using UnityEngine;

public class UnityRenderer {
    /// <summary>
    /// When set, each image, line and text path replaces its color with
    /// ColorMath.SubtractColors(color, DiffuseOffsets) before queuing or drawing.
    /// </summary>
    public bool UseDiffuseOffset; //requires DiffuseOffsets to be set to hue-corrected values to be truly raw
    /// <summary>
    /// Subtracted from draw colors only while UseDiffuseOffset is true; starts as black.
    /// </summary>
    public Color DiffuseOffsets = Color.black;
    /// <summary>
    /// When false, the image, UV, animation and line methods return false, and DrawGUIImage
    /// returns, without drawing anything; the text methods never check it.
    /// </summary>
    public bool ActuallyDrawImages = true;
    /// <summary>
    /// Copied from GameDisplay by Reset and added to X unless a call passes
    /// SkipEffectivePositioning; the line methods and DrawGUIText never add it.
    /// </summary>
    public int EffectiveLeft;
    public int EffectiveTop;
    /// <summary>
    /// Used to flip the top-down Y into Unity's bottom-up Y, as ActualHeight - Y - height, giving
    /// the bottom edge of what is drawn.
    /// </summary>
    public int ActualHeight;
    /// <summary>
    /// Set to -0.5 by the constructor on the three Windows runtimes and 0 elsewhere; added to both
    /// x and y of every queued image position.
    /// </summary>
    float platformPixelOffset = 0f;
    /// <summary>
    /// Z of every queued matrix; Reset sets it to two thirds of ActualHeight.
    /// </summary>
    int ZDepth = 0;

    /// <summary>
    /// When true, pixel coordinates are multiplied by RenderScale and rounded, and matrices get
    /// RenderScale as their x/y scale.
    /// </summary>
    public bool UseRenderScale = false;
    public float RenderScale = 1f;
    /// <summary>
    /// Added only by the PossiblyScaledFromBase methods, after any RenderScale multiply, so the
    /// base itself is never scaled.
    /// </summary>
    public int BaseX = 0;
    public int BaseY = 0;

    /// <summary>
    /// One GUIContent shared by every measure call; each call overwrites its text before measuring.
    /// </summary>
    private GUIContent measurementContent = new GUIContent();

    /// <summary>
    /// Any platform not listed keeps platformPixelOffset at 0.
    /// </summary>
    public UnityRenderer() { //from my testing, these platforms need the -0.5f in order
        //to actually get images to snap to pixel-level offsets.
        switch ( Application.platform ) {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
                platformPixelOffset = -0.5f;
                break;
        }
    }

    /// <summary>
    /// Must run before drawing so positions use the current viewport. ZDepth uses integer math:
    /// ActualHeight 1080 gives 2160/3 = 720, and 1000 gives 2000/3 = 666.
    /// </summary>
    public void Reset() {
        EffectiveLeft = GameDisplay.Instance.EffectiveLeft;
        EffectiveTop = GameDisplay.Instance.EffectiveTop;
        ActualHeight = GameDisplay.Instance.ActualHeight;

        ZDepth = ((this.ActualHeight * 2) / 3);
    }

    /// <summary>
    /// Convenience overload: white color, no flips, effective positioning applied.
    /// </summary>
    public bool DrawImage( GameImage Img, int X, int Y, ShaderType ShaderType, float RotationDegrees, bool Unused ) {
        return DrawImage( Img, X, Y, Color.white, ShaderType, RotationDegrees, false, false, false, Unused );
    }
    public bool DrawImage( GameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, bool Unused ) {
        return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, false, false, false, Unused );
    }
    public bool DrawImage( GameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, bool FlipX, bool FlipY, bool Unused ) {
        return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, FlipX, FlipY, false, Unused );
    }
    /// <summary>
    /// X,Y is the top-left corner in top-down pixels. The sprite is treated as a square whose edge
    /// is twice fixedHalfSize. Returns true only when an entry was queued.
    /// </summary>
    public bool DrawImage( GameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, bool Unused ) {
        if ( Img == null ) return false;
        if ( Img.Texture == null ) return false;
        if ( ActuallyDrawImages == false ) return false;

        Material Mat = Img.GetMaterial( ShaderType );
        if ( Mat == null ) return false;

        // Sets clamp wrapping on the texture itself, so the setting stays for every later use of
        // that texture.
        Img.Texture.wrapMode = TextureWrapMode.Clamp;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage( Img );
        if ( Sprite == null ) return false;

        if ( UseDiffuseOffset ) DiffuseColor = ColorMath.SubtractColors( DiffuseColor, DiffuseOffsets );

        Vector3 Scale;
        // Example: X 100 with RenderScale 1.5 becomes 150, and the matrix scales the quad by 1.5
        // to match.
        if ( UseRenderScale ) {
            X = Mathf.RoundToInt( X * RenderScale );
            Y = Mathf.RoundToInt( Y * RenderScale );
            Scale = new Vector3( RenderScale, RenderScale, 1f );
        } else {
            Scale = new Vector3(1f,1f,1f);
        }

        // halfX is the scaled half edge and wholeX the full edge. Example: ActualHeight 720, Y
        // 100, fixedHalfSize 32 and no scaling give wholeX 64 and pos.y 720 - 100 - 64 = 556.
        float halfX = Sprite.fixedHalfSize;
        if ( UseRenderScale ) halfX *= RenderScale;
        float wholeX = halfX + halfX;

        // The effective offsets are added after scaling, so they are never multiplied by
        // RenderScale.
        if ( !SkipEffectivePositioning ) {
            X += EffectiveLeft;
            Y += EffectiveTop;
        }

        Vector3 pos = new Vector3( X,
                                   ActualHeight - Y - wholeX,
                                   ZDepth );
        pos.x += platformPixelOffset;
        pos.y += platformPixelOffset;
        Quaternion q = Quaternion.identity;
        // Only positive angles rotate; zero or negative draws unrotated. The pivot is the sprite
        // center (pos plus halfX on both axes), so pos moves around it and the quaternion goes
        // into the matrix.
        if ( RotationDegrees > 0f ) {
            q = RotateAround( new Vector3( pos.x + halfX, pos.y + halfX, pos.z ),
                        ref pos, new Vector3(0f, 0f, 1f), ref RotationDegrees );
        }
        Matrix4x4 Matrix = Matrix4x4.TRS( pos, q, Scale );

        // Flipped draws need UV handling and queue as Basic; unflipped draws queue as None.
        DelayedRenderer delayed = DelayedRenderer.GetNextFree();
        if ( FlipX || FlipY ) delayed.SetUVUseTypeBasic( Img.ID, Img.Texture, ShaderType, Mat, Matrix, Sprite, DiffuseColor, FlipX, FlipY );
        else delayed.SetUVUseTypeNone( Img.ID, Img.Texture, ShaderType, Mat, Matrix, Sprite, DiffuseColor );
        return true;
    }
    /// <summary>
    /// Rotates position about point by angle degrees around axis, writes the moved position back
    /// through ref, and returns the rotation for the caller's TRS matrix. angle is read but never
    /// changed. Example: point (10,10), position (0,0), 90 degrees about +z: local (-10,-10)
    /// rotates to (10,-10), so position becomes (20,0).
    /// </summary>
    Quaternion RotateAround( Vector3 point, ref Vector3 position, Vector3 axis, ref float angle ) {
        Quaternion rot = Quaternion.AngleAxis( angle, axis );
        // shift the object's position to the point in world-space it's being rotated around
        Vector3 localPos = position - point;
        // shift it back to the object's world-space position from its local-space position
		localPos = rot * localPos;
        position = point + localPos;
		return rot;
	}

    /// <summary>
    /// Same as the rotation overload with rotation 0.
    /// </summary>
    public bool DrawImageFromCenterPossiblyScaledFromBase( GameImage Img, int CenterX, int CenterY, Color DiffuseColor, ShaderType ShaderType ) {
        return DrawImageFromCenterPossiblyScaledFromBase( Img, CenterX, CenterY, DiffuseColor, ShaderType, 0f );
    }
    /// <summary>
    /// CenterX/CenterY are scaled only when UseRenderScale is set, then BaseX/BaseY are added.
    /// RenderScale is still passed as the size scale, and DrawImageScaledFromCenter later adds the
    /// effective offsets. Example: center (40,20), RenderScale 2, base (5,5) gives (85,45).
    /// </summary>
    public bool DrawImageFromCenterPossiblyScaledFromBase( GameImage Img, int CenterX, int CenterY, Color DiffuseColor, ShaderType ShaderType, float Rotation ) {
        bool DidScale = false;
        if ( UseRenderScale ) {
            CenterX = Mathf.RoundToInt( CenterX * RenderScale );
            CenterY = Mathf.RoundToInt( CenterY * RenderScale );
            DidScale = true;
        }

        CenterX += BaseX;
        CenterY += BaseY;

        return DrawImageScaledFromCenter( Img, CenterX, CenterY, DiffuseColor, ShaderType, Rotation, RenderScale, false, false, DidScale );
    }
    /// <summary>
    /// Same as the overload above, but forwards FlipX/FlipY.
    /// </summary>
    public bool DrawImageFromCenterPossiblyScaledFromBase( GameImage Img, int CenterX, int CenterY, Color DiffuseColor, ShaderType ShaderType, float Rotation, bool FlipX, bool FlipY ) {
        bool DidScale = false;
        if ( UseRenderScale ) {
            CenterX = Mathf.RoundToInt( CenterX * RenderScale );
            CenterY = Mathf.RoundToInt( CenterY * RenderScale );
            DidScale = true;
        }

        CenterX += BaseX;
        CenterY += BaseY;

        return DrawImageScaledFromCenter( Img, CenterX, CenterY, DiffuseColor, ShaderType, Rotation, RenderScale, FlipX, FlipY, DidScale );
    }
    /// <summary>
    /// The extra Scale multiplies RenderScale: RenderScale 2 with Scale 0.5 draws at size 1.
    /// </summary>
    public bool DrawImageFromCenterPossiblyScaledFromBase( GameImage Img, int CenterX, int CenterY, Color DiffuseColor, ShaderType ShaderType, float Rotation, float Scale ) {
        bool DidScale = false;
        if ( UseRenderScale ) {
            CenterX = Mathf.RoundToInt( CenterX * RenderScale );
            CenterY = Mathf.RoundToInt( CenterY * RenderScale );
            DidScale = true;
        }

        CenterX += BaseX;
        CenterY += BaseY;

        return DrawImageScaledFromCenter( Img, CenterX, CenterY, DiffuseColor, ShaderType, Rotation, RenderScale * Scale, false, false, DidScale );
    }

    /// <summary>
    /// Overload that applies effective positioning.
    /// </summary>
    public bool DrawUVImage( GameImage Img, int X, int Y, int UVX, int UVY, int DrawWidth, int DrawHeight, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, bool FlipX, bool FlipY, bool Unused ) {
        return DrawUVImage( Img, X, Y, UVX, UVY, DrawWidth, DrawHeight, DiffuseColor, ShaderType, RotationDegrees, FlipX, FlipY, false, Unused );
    }
    /// <summary>
    /// X,Y is the top-left corner. DrawWidth/DrawHeight and UVX/UVY pass unchanged to
    /// SetUVUseTypeExtended, which handles the sub-rectangle. Vertical placement uses DrawHeight,
    /// not the sprite edge.
    /// </summary>
    public bool DrawUVImage( GameImage Img, int X, int Y, int UVX, int UVY, int DrawWidth, int DrawHeight, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, bool Unused ) {
        if ( Img == null ) return false;
        if ( Img.Texture == null ) return false;
        if ( ActuallyDrawImages == false ) return false;

        Material Mat = Img.GetMaterial( ShaderType );
        if ( Mat == null ) return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage( Img );
        if ( Sprite == null ) return false;

        Vector3 Scale;
        if ( UseRenderScale ) {
            X = Mathf.RoundToInt( X * RenderScale );
            Y = Mathf.RoundToInt( Y * RenderScale );
            Scale = new Vector3( RenderScale, RenderScale, 1f );
        } else {
            Scale = new Vector3(1f,1f,1f);
        }

        if ( !SkipEffectivePositioning ) {
            X += EffectiveLeft;
            Y += EffectiveTop;
        }

        // Here wholeX equals halfX rather than its double; it is used only as the x offset of the
        // rotation pivot.
        float halfX = Sprite.fixedHalfSize;
        float wholeX = Sprite.fixedHalfSize;
        if ( UseRenderScale ) {
            halfX *= RenderScale;
            wholeX = halfX;
        }
        // A scaled half size under one pixel queues nothing and returns false.
        if ( halfX < 1f ) return false;

        // Integer division, so odd heights round down: DrawHeight 15 gives halfY 7.
        float halfY = DrawHeight / 2;
        if ( UseRenderScale ) halfY *= RenderScale;

        // Example: ActualHeight 720, Y 100, DrawHeight 40 and no scaling put the bottom edge at
        // 720 - 100 - 40 = 580.
        Vector3 pos = new Vector3( X,
                                   ActualHeight - Y - ( halfY + halfY ),
                                   ZDepth );
        pos.x += platformPixelOffset;
        pos.y += platformPixelOffset;
        Quaternion q = Quaternion.identity;
        // As in DrawImage, only positive angles rotate; the pivot is wholeX across and halfY up
        // from pos.
        if ( RotationDegrees > 0f ) {
            q = RotateAround( new Vector3( pos.x + wholeX, pos.y + halfY, pos.z ),
                        ref pos, new Vector3(0f, 0f, 1f), ref RotationDegrees );
        }

        if ( UseDiffuseOffset ) DiffuseColor = ColorMath.SubtractColors( DiffuseColor, DiffuseOffsets );
        Matrix4x4 Matrix = Matrix4x4.TRS( pos, q, Scale );

        DelayedRenderer delayed = DelayedRenderer.GetNextFree();
        delayed.SetUVUseTypeExtended( Img.ID, Img.Texture, ShaderType, Mat, Matrix, Sprite, DiffuseColor, FlipX, FlipY, DrawWidth, DrawHeight, UVX, UVY );
        return true;
    }

    /// <summary>
    /// Overload with no flips and effective positioning applied.
    /// </summary>
    public bool DrawImageScaledFromCenter( GameImage Img, float X, float Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float Scale, bool Unused ) {
        return DrawImageScaledFromCenter( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, Scale, false, false, false, Unused );
    }
    public bool DrawImageScaledFromCenter( GameImage Img, float X, float Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float Scale, bool FlipX, bool FlipY, bool Unused ) {
        return DrawImageScaledFromCenter( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, Scale, FlipX, FlipY, false, Unused );
    }
    /// <summary>
    /// X,Y is the sprite center as floats. RenderScale is not applied here; callers fold it into
    /// Scale. Subtracting the scaled half edge on both axes gives the bottom-left corner. Example:
    /// X 100, Y 50, fixedHalfSize 32, Scale 2, ActualHeight 720 give half 64 and pos (36, 606).
    /// </summary>
    public bool DrawImageScaledFromCenter( GameImage Img, float X, float Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float Scale, bool FlipX, bool FlipY, bool SkipEffectivePositioning, bool Unused ) {
        if ( Img == null ) return false;
        if ( Img.Texture == null ) return false;
        if ( ActuallyDrawImages == false ) return false;

        Img.Texture.wrapMode = TextureWrapMode.Clamp;

        Material Mat = Img.GetMaterial( ShaderType );
        if ( Mat == null ) return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage( Img );
        if ( Sprite == null ) return false;

        if ( !SkipEffectivePositioning ) {
            X += EffectiveLeft;
            Y += EffectiveTop;
        }

        float halfUnityUnitsX = Sprite.fixedHalfSize * Scale;

        Vector3 ScaleVec = new Vector3(Scale,Scale,1f);
        if ( UseDiffuseOffset ) DiffuseColor = ColorMath.SubtractColors( DiffuseColor, DiffuseOffsets );
        //now set our position/rotation/scale in one step
        Vector3 pos = new Vector3( X - halfUnityUnitsX,
                                   ActualHeight - Y - halfUnityUnitsX,
                                   ZDepth );
        pos.x += platformPixelOffset;
        pos.y += platformPixelOffset;
        Quaternion q = Quaternion.identity;
        // Rotation pivots on the sprite center, using the same positive-only rule as DrawImage.
        if ( RotationDegrees > 0f ) {
            q = RotateAround( new Vector3( pos.x + halfUnityUnitsX, pos.y + halfUnityUnitsX, pos.z ),
                                    ref pos, new Vector3(0f, 0f, 1f), ref RotationDegrees );
        }

        Matrix4x4 Matrix = Matrix4x4.TRS( pos, q, ScaleVec );

        DelayedRenderer delayed = DelayedRenderer.GetNextFree();
        if ( FlipX || FlipY ) delayed.SetUVUseTypeBasic( Img.ID, Img.Texture, ShaderType, Mat, Matrix, Sprite, DiffuseColor, FlipX, FlipY );
        else delayed.SetUVUseTypeNone( Img.ID, Img.Texture, ShaderType, Mat, Matrix, Sprite, DiffuseColor );
        return true;
    }

    /// <summary>
    /// BaseX/BaseY is the top-left corner in top-down pixels. The current animation frame adds
    /// offsets, scale with anchor compensation, rotation about an anchor, alpha and flip toggles.
    /// UVUseType chooses which DelayedRenderer setter queues the draw.
    /// </summary>
    public bool DrawImageWithKeyframeAnimation( GameImage Img, int UVX, int UVY, int DrawWidth, int DrawHeight, KeyframeAnimation Animation, float BaseX, float BaseY, Color DiffuseColor, ShaderType ShaderType, float BaseRotation, float BaseScale, bool FlipX, bool FlipY, bool SkipEffectivePositioning, UVUseType UVUseType ) {
        if ( Img == null ) return false;
        if ( Animation == null ) return false;
        if ( Img.Texture == null ) return false;
        if ( ActuallyDrawImages == false ) return false;

        Material Mtl = Img.GetMaterial( ShaderType );
        if ( Mtl == null ) return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage( Img );
        if ( Sprite == null ) return false;

        // The frame drawn is the entry at the animation's CurrentFrame index.
        KeyframeAnimationFrame Frame = Animation.FullFramesList[ Animation.CurrentFrame ];

        if ( !SkipEffectivePositioning ) {
            BaseX += EffectiveLeft;
            BaseY += EffectiveTop;
        }

        // Frame offsets are added after the effective offsets and are never scaled by RenderScale.
        BaseX += Frame.XOffset.IntValue;
        BaseY += Frame.YOffset.IntValue;

        // Integer halves: DrawWidth 41 gives 20.
        float halfX = DrawWidth / 2;
        float halfY = DrawHeight / 2;
        float halfXAdjusted = halfX;
        float halfYAdjusted = halfY;
        // BaseX/BaseY shift so the anchored side stays put as the frame scales. Left anchors need
        // no X shift, and Down anchors need no Y shift. Example: DrawWidth 40, ScaleX 1.5: halfX
        // 20, adjusted 30; Center moves BaseX left by 10, Right by 20.
        if ( Frame.DoesScaling ) {
            if ( Frame.ScaleX != Mat.One) {
                halfXAdjusted *= Frame.ScaleX.ToFloatNonSim();
                switch( Frame.ScaleAnchor ) {
                    case AnchorLocation.Center:
                    case AnchorLocation.Up:
                    case AnchorLocation.Down:
                        BaseX -= halfXAdjusted - halfX;
                        break;
                    case AnchorLocation.Right:
                    case AnchorLocation.UpRight:
                    case AnchorLocation.DownRight:
                        float theDelta = halfXAdjusted - halfX;
                        BaseX -= theDelta + theDelta;
                        break;
                }
            }
            // BaseY counts downward, so a positive shift moves the image down. Example: DrawHeight
            // 20, ScaleY 2: halfY 10, adjusted 20, delta 10; Center adds 10 and the Up anchors add
            // 20, which keeps the top edge fixed.
            if ( Frame.ScaleY != Mat.One) {
                halfYAdjusted *= Frame.ScaleY.ToFloatNonSim();
                switch( Frame.ScaleAnchor ) {
                    case AnchorLocation.Center:
                    case AnchorLocation.Left:
                    case AnchorLocation.Right:
                        BaseY += halfYAdjusted - halfY;
                        break;
                    case AnchorLocation.Up:
                    case AnchorLocation.UpLeft:
                    case AnchorLocation.UpRight:
                        float theDelta = halfYAdjusted - halfY;
                        BaseY += theDelta + theDelta;
                        break;
                }
            }
        }

        // Changes the shared texture's filter only when it differs: bilinear for rotated or scaled
        // frames, point for unrotated, unscaled ones.
        if ( Frame.DoesRotation || Frame.DoesScaling || BaseRotation != 0 ) {
            if ( Img.Texture.filterMode != FilterMode.Bilinear ) {
                Img.Texture.filterMode = FilterMode.Bilinear;
            }
        } else {
            if ( Img.Texture.filterMode != FilterMode.Point) {
                Img.Texture.filterMode = FilterMode.Point;
            }
        }

        // The bottom edge uses the unscaled DrawHeight; any scaling shift was already folded into
        // BaseY above.
        Vector3 newPosition = new Vector3( BaseX,
                                   ActualHeight - BaseY - DrawHeight,
                                   ZDepth );
        newPosition.x += platformPixelOffset;
        newPosition.y += platformPixelOffset;
        Quaternion Rot = Quaternion.identity;
        // Unlike the other image methods, any nonzero BaseRotation rotates here, including
        // negative values.
        if ( Frame.DoesRotation || BaseRotation != 0 ) {
            float rotationDegrees = BaseRotation;
            if ( Frame.RotationDegrees != Mat.Zero ) {
                rotationDegrees += Frame.RotationDegrees.ToFloatNonSim();
            }
            if ( rotationDegrees == 0f ) rotationDegrees = 0.001f; //to prevent a weird pop from step size changes that can make it look odd
            float rotationPointX = 0f;
            float rotationPointY = 0f;
            // Pivot x from the anchor: 0 for left anchors, half the scaled width for the center
            // column, and the full scaled width for right anchors. Example: DrawWidth 40, ScaleX 1
            // and UpRight give x 40.
            switch( Frame.RotateAnchor ) {
                case AnchorLocation.Center:
                case AnchorLocation.Up:
                case AnchorLocation.Down:
                    rotationPointX = halfXAdjusted;
                    break;
                case AnchorLocation.Right:
                case AnchorLocation.UpRight:
                case AnchorLocation.DownRight:
                    rotationPointX = halfXAdjusted + halfXAdjusted;
                    break;
            }
            // Pivot y measured up from the bottom edge: 0 for Down anchors, half the scaled height
            // for the middle row, and the full scaled height for Up anchors.
            switch( Frame.RotateAnchor ) {
                case AnchorLocation.Center:
                case AnchorLocation.Left:
                case AnchorLocation.Right:
                    rotationPointY = halfYAdjusted;
                    break;
                case AnchorLocation.Up:
                case AnchorLocation.UpLeft:
                case AnchorLocation.UpRight:
                    rotationPointY = halfYAdjusted + halfYAdjusted;
                    break;
            }

            Rot = RotateAround( new Vector3( newPosition.x + rotationPointX, newPosition.y + rotationPointY, newPosition.z ),
                                                ref newPosition, new Vector3(0f, 0f, 1f), ref rotationDegrees );
        }
        // The matrix scale always comes from the frame's ScaleX/ScaleY, even when DoesScaling is
        // false.
        Vector3 newScale = new Vector3(Frame.ScaleX.ToFloatNonSim(), Frame.ScaleY.ToFloatNonSim(), 1f);
        if ( UseDiffuseOffset ) DiffuseColor = ColorMath.SubtractColors( DiffuseColor, DiffuseOffsets );
        // The frame's alpha replaces the caller's alpha, after any diffuse offset has been
        // applied.
        DiffuseColor.a = Frame.Alpha.ToFloatNonSim();
        // A frame flip inverts the caller's flip, so both set cancel out.
        if ( Frame.FlipX ) FlipX = !FlipX;
        if ( Frame.FlipY ) FlipY = !FlipY;
        Matrix4x4 newMatrix = Matrix4x4.TRS( newPosition, Rot, newScale );

        DelayedRenderer delayed = DelayedRenderer.GetNextFree();
        switch ( UVUseType ) {
            case UVUseType.None:
                delayed.SetUVUseTypeNone( Img.ID, Img.Texture, ShaderType, Mtl, newMatrix, Sprite, DiffuseColor );
                break;
            case UVUseType.Basic:
                delayed.SetUVUseTypeBasic( Img.ID, Img.Texture, ShaderType, Mtl, newMatrix, Sprite, DiffuseColor, FlipX, FlipY );
                break;
            case UVUseType.ExtendedTiled:
                delayed.SetUVUseTypeExtended( Img.ID, Img.Texture, ShaderType, Mtl, newMatrix, Sprite, DiffuseColor, FlipX, FlipY, DrawWidth, DrawHeight, UVX, UVY );
                break;
        }
        return true;
    }

    /// <summary>
    /// Static and shared by all instances; loaded on the first line draw. If the lookup returns
    /// null, each later call tries again.
    /// </summary>
    public static GameImage lineImage = null;
    /// <summary>
    /// Lines use the Normal shader and ignore EffectiveLeft/EffectiveTop. X1 is the left end, and
    /// the x scale is half the span via an arithmetic shift: X1 10, X2 51 give 41 &gt;&gt; 1 = 20.
    /// </summary>
    public bool DrawLineHorizontal( int X1, int X2, int Y, float HalfThickness, Color DiffuseColor ) {
        if ( lineImage == null ) lineImage = Game.Instance.GetGameImage( "Misc/Line" );
        GameImage Img = lineImage;

        if ( Img == null ) return false;
        if ( Img.Texture == null ) return false;
        if ( ActuallyDrawImages == false ) return false;

        if ( UseRenderScale ) {
            HalfThickness *= RenderScale;
            X1 = Mathf.RoundToInt( X1 * RenderScale );
            X2 = Mathf.RoundToInt( X2 * RenderScale );
            Y = Mathf.RoundToInt( Y * RenderScale );
        }

        Material Mat = Img.GetMaterial( ShaderType.Normal );
        if ( Mat == null ) return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage( Img );
        if ( Sprite == null ) return false;

        if ( UseDiffuseOffset ) DiffuseColor = ColorMath.SubtractColors( DiffuseColor, DiffuseOffsets );
        Vector3 pos = new Vector3( X1,
                                   ActualHeight - Y - HalfThickness,
                                   ZDepth );
        pos.x += platformPixelOffset;
        pos.y += platformPixelOffset;
        Matrix4x4 Matrix = Matrix4x4.TRS( pos, Quaternion.identity, new Vector3( (X2 - X1) >> 1, HalfThickness, 1f ) );

        DelayedRenderer delayed = DelayedRenderer.GetNextFree();
        delayed.SetUVUseTypeNone( Img.ID, Img.Texture, ShaderType.Normal, Mat, Matrix, Sprite, DiffuseColor );
        return true;
    }
    /// <summary>
    /// The bottom end sits at ActualHeight - Y2 and the left side at X - HalfThickness. The y scale
    /// is (Y2 - Y1) &gt;&gt; 1: Y1 0, Y2 9 give 4.
    /// </summary>
    public bool DrawLineVertical( int X, int Y1, int Y2, float HalfThickness, Color DiffuseColor ) {
        if ( lineImage == null ) lineImage = Game.Instance.GetGameImage( "Misc/Line" );
        GameImage Img = lineImage;

        if ( Img == null ) return false;
        if ( Img.Texture == null ) return false;
        if ( ActuallyDrawImages == false ) return false;

        if ( UseRenderScale ) {
            HalfThickness *= RenderScale;
            X = Mathf.RoundToInt( X * RenderScale );
            Y1 = Mathf.RoundToInt( Y1 * RenderScale );
            Y2 = Mathf.RoundToInt( Y2 * RenderScale );
        }

        Material Mat = Img.GetMaterial( ShaderType.Normal );
        if ( Mat == null ) return false;

        SpriteObject Sprite = Game.Instance.GetSpriteForImage( Img );
        if ( Sprite == null ) return false;


        if ( UseDiffuseOffset ) DiffuseColor = ColorMath.SubtractColors( DiffuseColor, DiffuseOffsets );
        Vector3 pos = new Vector3( X - HalfThickness,
                                   ActualHeight - Y2,
                                   ZDepth );
        pos.x += platformPixelOffset;
        pos.y += platformPixelOffset;
        Matrix4x4 Matrix = Matrix4x4.TRS( pos, Quaternion.identity, new Vector3(  HalfThickness, (Y2 - Y1) >> 1, 1f ) );

        DelayedRenderer delayed = DelayedRenderer.GetNextFree();
        delayed.SetUVUseTypeNone( Img.ID, Img.Texture, ShaderType.Normal, Mat, Matrix, Sprite, DiffuseColor );
        return true;
    }

    /// <summary>
    /// Only the position is scaled and shifted by the base; Width and Height pass through unscaled.
    /// </summary>
    public int DrawGUITextBorderedPossiblyScaledFromBase( string Text, int X, int Y, int Width, int Height, Color C, Color BorderColor, FontType Type, bool IncludeCorners ) {
        if ( UseRenderScale ) {
            X = Mathf.RoundToInt( X * RenderScale );
            Y = Mathf.RoundToInt( Y * RenderScale );
        }
        X += BaseX;
        Y += BaseY;
        return DrawGUITextBordered( Text, X, Y, Width, Height, C, BorderColor, Type, IncludeCorners );
    }
    /// <summary>
    /// The four side copies, or eight with corners, are drawn in BorderColor before the main text,
    /// so the main text is painted on top. The return value is whatever DrawGUIText returns, which
    /// is 0.
    /// </summary>
    public int DrawGUITextBordered(string Text, int X, int Y, int Width, int Height, Color C, Color BorderColor, FontType Type, bool IncludeCorners) {
        DrawGUIText(Text, X - 1, Y, Width, Height, BorderColor, Type);
        DrawGUIText(Text, X + 1, Y, Width, Height, BorderColor, Type);
        DrawGUIText(Text, X, Y + 1, Width, Height, BorderColor, Type);
        DrawGUIText(Text, X, Y - 1, Width, Height, BorderColor, Type);

        if ( IncludeCorners ) {
            DrawGUIText(Text, X + 1, Y - 1, Width, Height, BorderColor, Type);
            DrawGUIText(Text, X + 1, Y + 1, Width, Height, BorderColor, Type);
            DrawGUIText(Text, X - 1, Y + 1, Width, Height, BorderColor, Type);
            DrawGUIText(Text, X - 1, Y - 1, Width, Height, BorderColor, Type);
        }

        return DrawGUIText(Text, X, Y, Width, Height, C, Type);
    }
    /// <summary>
    /// Same as DrawGUITextBordered, but the border copies sit Offset pixels away instead of 1.
    /// </summary>
    public int DrawGUITextBorderedOffset(string Text, int X, int Y, float Width, float Height, Color C, Color BorderColor, FontType Type, bool IncludeCorners, int Offset ) {
        DrawGUIText(Text, X - Offset, Y, Width, Height, BorderColor, Type);
        DrawGUIText(Text, X + Offset, Y, Width, Height, BorderColor, Type);
        DrawGUIText(Text, X, Y + Offset, Width, Height, BorderColor, Type);
        DrawGUIText(Text, X, Y - Offset, Width, Height, BorderColor, Type);

        if ( IncludeCorners ) {
            DrawGUIText(Text, X + Offset, Y - Offset, Width, Height, BorderColor, Type);
            DrawGUIText(Text, X + Offset, Y + Offset, Width, Height, BorderColor, Type);
            DrawGUIText(Text, X - Offset, Y + Offset, Width, Height, BorderColor, Type);
            DrawGUIText(Text, X - Offset, Y - Offset, Width, Height, BorderColor, Type);
        }

        return DrawGUIText(Text, X, Y, Width, Height, C, Type);
    }
    /// <summary>
    /// Draws immediately with GUI.Label, but only on the OnGUI call that Game flags as last before
    /// the real repaint; any other call draws nothing. It writes the color into the shared
    /// GUIStyle, so the color persists for that style. The return is always 0.
    /// </summary>
    public int DrawGUIText(string Text, int X, int Y, float Width, float Height, Color C, FontType Type) {
        if ( !Game.IsLastOnGUICallBeforeActualRepaint ) return 0;

        if (UseDiffuseOffset) C = ColorMath.SubtractColors(C, DiffuseOffsets);

        var style = GetGUIStyle( Type );

        style.normal.textColor = C;

        // Every label is nudged 2 pixels right and 4 down, and its rect is 1 pixel larger each way
        // than requested.
        X += 2;
        Y += 4;

        GUI.Label( new Rect(X, Y, Width + 1f, Height + 1f), Text, style );

        return 0;
    }

    /// <summary>
    /// Draws immediately at the image's own Width and Height, with no repaint check and no
    /// effective offsets.
    /// </summary>
    public void DrawGUIImage( GameImage Image, int X, int Y ) {
        if ( Image == null ) return;
        if ( Image.Texture == null ) return;
        if ( ActuallyDrawImages == false ) return;

        GUI.DrawTexture( new Rect( X, Y, Image.Width, Image.Height ), Image.Texture );
    }

    /// <summary>
    /// Returns one of the styles held by MainCameraLogic; any FontType not listed returns null.
    /// </summary>
    public static GUIStyle GetGUIStyle( FontType Type ) {
        GUIStyle Style = null;
        switch ( Type ) {
            case FontType.LightNormal: Style = MainCameraLogic.Instance.StyleLightNormal; break;
            case FontType.LightSmall: Style = MainCameraLogic.Instance.StyleLightSmall; break;
            case FontType.BlackSemiSmall: Style = MainCameraLogic.Instance.StyleBlackSemiSmall; break;
            case FontType.BlackSmall: Style = MainCameraLogic.Instance.StyleBlackSmall; break;
            case FontType.BlackNormal: Style = MainCameraLogic.Instance.StyleBlackNormal; break;
            case FontType.BlackBig: Style = MainCameraLogic.Instance.StyleBlackBig; break;
            case FontType.BlackHuge: Style = MainCameraLogic.Instance.StyleBlackHuge; break;
            case FontType.BlackMedium: Style = MainCameraLogic.Instance.StyleBlackMedium; break;
            case FontType.BlackTiny: Style = MainCameraLogic.Instance.StyleBlackTiny; break;
        }
        return Style;
    }

    /// <summary>
    /// Size is the ceiling of CalcSize plus BorderAddition on each side. Example: width 57.3 with
    /// BorderAddition 1 gives 58 + 2 = 60. An unmapped font gives 0x0.
    /// </summary>
    public ZenmevelSize MeasureGUIText(string Text, FontType Type, int BorderAddition) {
        GUIStyle style = GetGUIStyle( Type );

        if ( style != null ) {
            measurementContent.text = Text;
            Vector2 rect = style.CalcSize( measurementContent );

            return ZenmevelSize.Create( Mathf.CeilToInt(rect.x) + BorderAddition + BorderAddition, Mathf.CeilToInt(rect.y) + BorderAddition + BorderAddition );
        } else {
            return ZenmevelSize.Create(0,0);
        }
    }
    public ZenmevelSize MeasureGUIText(string Text, int MaxWidth, FontType Type, int BorderAddition) {
        GUIStyle style = GetGUIStyle( Type );

        if ( style != null ) {
            measurementContent.text = Text;
            Vector2 rect = style.CalcSize( measurementContent );

            // Text wider than MaxWidth is clamped to it, and the height is recalculated as wrapped
            // at that width, so long text becomes taller rather than wider.
            if ( rect.x > MaxWidth ) {
                rect.x = MaxWidth;
                rect.y = style.CalcHeight( measurementContent, MaxWidth );
            }

            return ZenmevelSize.Create( Mathf.CeilToInt(rect.x) + BorderAddition + BorderAddition, Mathf.CeilToInt(rect.y) + BorderAddition + BorderAddition );
        } else {
            return ZenmevelSize.Create(0,0);
        }
    }
    /// <summary>
    /// Measures with the current GUI skin's button style and no border padding.
    /// </summary>
    public Vector2 MeasureButtonText( string Text ) {
        GUIStyle style = GUI.skin.button;

        if ( style != null ) {
            measurementContent.text = Text;
            return style.CalcSize( measurementContent );
        } else {
            return new Vector2(0,0);
        }
    }

    /// <summary>
    /// Unlike DrawGUIText, this queues the text through DelayedGUIText instead of drawing it
    /// immediately.
    /// </summary>
    public void DrawRawTextPossiblyScaledFromBase( string Text, int X, int Y, Color Color, FontType Type, bool SkipEffectivePositioning ) {
        if ( UseRenderScale ) {
            X = Mathf.RoundToInt( X * RenderScale );
            Y = Mathf.RoundToInt( Y * RenderScale );
        }
        X += BaseX;
        Y += BaseY;
        DrawRawTextScaled( Text, X, Y, RenderScale, Color, Type, SkipEffectivePositioning );
    }
    public void DrawRawTextBorderedPossiblyScaledFromBase( string Text, int X, int Y, Color Color, Color BorderColor, FontType Type, bool IncludeCorners, bool SkipEffectivePositioning ) {
        if ( UseRenderScale ) {
            X = Mathf.RoundToInt( X * RenderScale );
            Y = Mathf.RoundToInt( Y * RenderScale );
        }
        X += BaseX;
        Y += BaseY;
        DrawRawTextScaledBordered( Text, X, Y, RenderScale, Color, BorderColor, Type, IncludeCorners, SkipEffectivePositioning );
    }
    /// <summary>
    /// Queues the main text before its border copies, the reverse of DrawGUITextBordered's order.
    /// </summary>
    public void DrawRawTextScaledBordered( string Text, int X, int Y, float Scale, Color C, Color BorderColor, FontType Type, bool IncludeCorners, bool SkipEffectivePositioning ) {
        DrawRawTextScaled(Text, X, Y, Scale, C, Type, SkipEffectivePositioning);
        DrawRawTextScaled(Text, X - 1, Y, Scale, BorderColor, Type, SkipEffectivePositioning);
        DrawRawTextScaled(Text, X + 1, Y, Scale, BorderColor, Type, SkipEffectivePositioning);
        DrawRawTextScaled(Text, X, Y + 1, Scale, BorderColor, Type, SkipEffectivePositioning);
        DrawRawTextScaled(Text, X, Y - 1, Scale, BorderColor, Type, SkipEffectivePositioning);

        if ( IncludeCorners ) {
            DrawRawTextScaled(Text, X + 1, Y - 1, Scale, BorderColor, Type, SkipEffectivePositioning);
            DrawRawTextScaled(Text, X + 1, Y + 1, Scale, BorderColor, Type, SkipEffectivePositioning);
            DrawRawTextScaled(Text, X - 1, Y + 1, Scale, BorderColor, Type, SkipEffectivePositioning);
            DrawRawTextScaled(Text, X - 1, Y - 1, Scale, BorderColor, Type, SkipEffectivePositioning);
        }
    }
    /// <summary>
    /// Unscaled counterpart of DrawRawTextScaledBordered, with the same queue order.
    /// </summary>
    public void DrawRawTextBordered(string Text, int X, int Y, Color C, Color BorderColor, FontType Type, bool IncludeCorners, bool SkipEffectivePositioning) {
        DrawRawText(Text, X, Y, C, Type, SkipEffectivePositioning);
        DrawRawText(Text, X - 1, Y, BorderColor, Type, SkipEffectivePositioning);
        DrawRawText(Text, X + 1, Y, BorderColor, Type, SkipEffectivePositioning);
        DrawRawText(Text, X, Y + 1, BorderColor, Type, SkipEffectivePositioning);
        DrawRawText(Text, X, Y - 1, BorderColor, Type, SkipEffectivePositioning);

        if ( IncludeCorners ) {
            DrawRawText(Text, X + 1, Y - 1, BorderColor, Type, SkipEffectivePositioning);
            DrawRawText(Text, X + 1, Y + 1, BorderColor, Type, SkipEffectivePositioning);
            DrawRawText(Text, X - 1, Y + 1, BorderColor, Type, SkipEffectivePositioning);
            DrawRawText(Text, X - 1, Y - 1, BorderColor, Type, SkipEffectivePositioning);
        }
    }
    /// <summary>
    /// Effective offsets are added, then the text is queued with 10000 by 10000 bounds, so the area
    /// never limits it.
    /// </summary>
    public void DrawRawTextScaled(string Text, int X, int Y, float Scale, Color DiffuseColor, FontType Type, bool SkipEffectivePositioning) {
        if ( !SkipEffectivePositioning ) {
            X += EffectiveLeft;
            Y += EffectiveTop;
        }

        DelayedGUIText delayed = DelayedGUIText.GetNextFree();
        delayed.SetTextToDisplay( Text, X, Y, 10000f, 10000f, DiffuseColor, Type, -1 );
        return;
    }
    /// <summary>
    /// Same queueing as DrawRawTextScaled, without a scale parameter.
    /// </summary>
    public void DrawRawText(string Text, int X, int Y, Color DiffuseColor, FontType Type, bool SkipEffectivePositioning) {
        if ( !SkipEffectivePositioning ) {
            X += EffectiveLeft;
            Y += EffectiveTop;
        }

        DelayedGUIText delayed = DelayedGUIText.GetNextFree();
        delayed.SetTextToDisplay( Text, X, Y, 10000f, 10000f, DiffuseColor, Type, -1 );
        return;
    }
}

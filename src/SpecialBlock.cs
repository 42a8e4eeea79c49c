/*
 * Describes one kind of special block, with its behaviour flags, five animators and tint, and
 * draws it. The constructor makes an image name from the type's name by stripping the "_Inverse",
 * "_FlipX" and "_FlipY" markers. It fills five frame lists from "SpecialBlocks/" paths and
 * reverses the main and overlay frames for inverse types. It then builds animators named after the
 * full type and sets flags for particular types. Render draws the main animator's current frame,
 * centred in the block's cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SpecialBlock
{
    public SpecialBlockType Type;
    public bool IndestructibleFromSpecials = false;
    public bool LandsOnDyingBlocks = false;
    public bool IsDestroyedInsteadOfMovingUpwards = false;
    public bool IsImmobile = false;
    public bool KillsEaterUponEating = false;
    public bool IsDrawnAfterAllOtherBlocks = false;

    public bool IsWall = false;

    public GameImageAnimator MainAnimator = null;
    public GameImageAnimator DyingAnimator = null;
    public GameImageAnimator FormationAnimator = null;
    public GameImageAnimator OverlayAnimator = null;
    public GameImageAnimator ActivationAnimator = null;

    public bool IsDrawnFlipX = false;
    public bool IsDrawnFlipY = false;

    public bool IsClickable = false;

    public Color SpecialColor = Color.white;
    public bool IsSpecialColorChangingUp = true;

    public bool CanBeDestroyedByPlayerActions = true;
    public bool CanBeEaten = true;
    public bool CanBeCrystalized = true;

    /// <summary>
    /// Frame lists that the constructor fills and then passes to the animators.
    /// </summary>
    List<GameImage> MainAnimation = new List<GameImage>();
    List<GameImage> DyingAnimation = new List<GameImage>();
    List<GameImage> FormationAnimation = new List<GameImage>();
    List<GameImage> OverlayAnimation = new List<GameImage>();
    List<GameImage> ActivationAnimation = new List<GameImage>();

    public SpecialBlock(SpecialBlockType Type)
    {
        this.Type = Type;

        string BlockName = Type.ToString();

        // Markers are removed one at a time. A type named "Foo_Inverse_FlipX" loads images under
        // "SpecialBlocks/Foo", reverses them and draws them mirrored horizontally.
        bool hasInverse = BlockName.Contains("_Inverse");
        if (hasInverse)
            BlockName = BlockName.Replace("_Inverse", "");

        IsDrawnFlipX = BlockName.Contains("_FlipX");
        if (IsDrawnFlipX)
            BlockName = BlockName.Replace("_FlipX", "");

        IsDrawnFlipY = BlockName.Contains("_FlipY");
        if (IsDrawnFlipY)
            BlockName = BlockName.Replace("_FlipY", "");

        Game.Instance.FillAnimationList(MainAnimation, "SpecialBlocks/" + BlockName, true);
        Game.Instance.FillAnimationList(DyingAnimation, "SpecialBlocks/" + BlockName + "Dying", true);
        Game.Instance.FillAnimationList(FormationAnimation, "SpecialBlocks/" + BlockName + "Formation", true);
        Game.Instance.FillAnimationList(OverlayAnimation, "SpecialBlocks/" + BlockName + "Overlay", true);
        Game.Instance.FillAnimationList(ActivationAnimation, "SpecialBlocks/" + BlockName + "Activation", true);

        // The reversal must happen before the animators are built from these lists below.
        if (hasInverse)
        {
            MainAnimation.Reverse();
            OverlayAnimation.Reverse();
        }

        // Animator names use the unstripped type, so variants that differ only in their markers
        // get separate animators built from the same images.
        MainAnimator = Game.Instance.LoadAnimator(Type + "Main", MainAnimation, true);
        DyingAnimator = Game.Instance.LoadAnimator(Type + "Dying", DyingAnimation, false);
        FormationAnimator = Game.Instance.LoadAnimator(Type + "Formation", FormationAnimation, false);
        OverlayAnimator = Game.Instance.LoadAnimator(Type + "Overlay", OverlayAnimation, false);
        ActivationAnimator = Game.Instance.LoadAnimator(Type + "Activation", ActivationAnimation, true);

        // Types not listed keep the field defaults. Walls become immobile, cannot be crystallized
        // or destroyed by the player, and are destroyed instead of moving upward.
        switch (this.Type)
        {
            case SpecialBlockType.Tinder:
                MatchesColorIndex = 1;
                break;
            case SpecialBlockType.Plastic:
            case SpecialBlockType.Metal:
                CanBeDestroyedByPlayerActions = false;
                break;
            case SpecialBlockType.WallPassable:
            case SpecialBlockType.WallSolid:
                CanBeDestroyedByPlayerActions = false;
                CanBeCrystalized = false;
                IsDestroyedInsteadOfMovingUpwards = true;
                IsImmobile = true;
                IsWall = true;
                break;
            case SpecialBlockType.Glass:
                LandsOnDyingBlocks = true;
                break;
        }
    }


    /// <summary>
    /// These initializers run before the constructor body, so Tinder's value of 1 is not
    /// overwritten. Every other type keeps -1.
    /// </summary>
    public int MatchesColorIndex = -1;
    public int BlocksColorIndex = -1;

    public void Render(UnityRenderer R, int X, int Y, DrawDarkType DrawDark)
    {
        // Nothing is drawn without a main animator or a current frame. X and Y are the cell's
        // top-left corner, so half a block is added to centre the image. The tint comes from
        // SpecialColor, adjusted by DrawDark.
        if (MainAnimator != null)
            if (MainAnimator.CurrentImage != null)
                R.DrawImageFromCenterPossiblyScaledFromBase(
                    MainAnimator.CurrentImage,
                    X + Configuration.BlockHalfSizeDisp,
                    Y + Configuration.BlockHalfSizeDisp,
                    Block.GetDarkColor(DrawDark, SpecialColor), ShaderType.Normal, 0.0f,
                    IsDrawnFlipX, IsDrawnFlipY);
    }
}

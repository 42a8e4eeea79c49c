/*
 * Builds a single modal help popup with one scrollable area. The area shows icons for the
 * on-screen control buttons, the game styles, the special blocks and the block colors, followed by
 * numbered tip strings, and each icon shows a localized tooltip on mouseover. SubclassInit loads
 * any missing button images into GameDisplay.Instance and fills controlButtonInfoList, which Show
 * then lays out. Show rebuilds the content only while the window is hidden, and passes a vertical
 * cursor, lastBelow, through the sections so each one starts below the last; the final cursor sets
 * the scroll plane height. With no current game board, each section lists every known style,
 * special and color instead of only those on the board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class InGameHelpPopup : AbstractZenmevelWindow
{
    /// <summary>
    /// The private constructor keeps Instance as the only object; the flags make the window a popup
    /// that blocks other input and counts as a main menu window.
    /// </summary>
    private InGameHelpPopup()
    {
        IsPaletteStyleWindow = false;
        CountsAsMainMenuWindow = true;
        IsPopupAndShouldPreventOtherInput = true;
    }
    public static InGameHelpPopup Instance = new InGameHelpPopup();

    /// <summary>
    /// Loads each control button image only where the GameDisplay field is still null, so images
    /// already loaded there are reused. Each image is paired with the language key of its tooltip,
    /// and the order of the Add calls is the order the buttons appear in the popup.
    /// </summary>
    protected override void SubclassInit()
    {
        SetSize(600, 550);

        if (GameDisplay.Instance.imgFullScreenOff == null)
            GameDisplay.Instance.imgFullScreenOff = Game.Instance.GetGameImage("Buttons/FullScreenOff");
        if (GameDisplay.Instance.imgFullScreenOn == null)
            GameDisplay.Instance.imgFullScreenOn = Game.Instance.GetGameImage("Buttons/FullScreenOn");
        if (GameDisplay.Instance.imgFastForwardOff == null)
            GameDisplay.Instance.imgFastForwardOff = Game.Instance.GetGameImage("Buttons/FastForwardOff");
        if (GameDisplay.Instance.imgUltraFastForwardOff == null)
            GameDisplay.Instance.imgUltraFastForwardOff = Game.Instance.GetGameImage("Buttons/UltraFastForwardOff");
        if (GameDisplay.Instance.imgClaimVictoryOff == null)
            GameDisplay.Instance.imgClaimVictoryOff = Game.Instance.GetGameImage("Buttons/ClaimVictoryOff");
        if (GameDisplay.Instance.imgAdmitDefeatOff == null)
            GameDisplay.Instance.imgAdmitDefeatOff = Game.Instance.GetGameImage("Buttons/GiveUpOff");

        // The list is rebuilt rather than appended to, so running init again cannot produce
        // duplicate buttons.
        controlButtonInfoList = new List<Pair<GameImage, string>>();
        controlButtonInfoList.Add(Pair<GameImage, string>.Create(GameDisplay.Instance.imgFullScreenOff, "IGH_FullScreenOff_ToolTip"));
        controlButtonInfoList.Add(Pair<GameImage, string>.Create(GameDisplay.Instance.imgFullScreenOn, "IGH_FullScreenOn_ToolTip"));
        controlButtonInfoList.Add(Pair<GameImage, string>.Create(GameDisplay.Instance.imgFastForwardOff, "IGH_FastForwardOff_ToolTip"));
        controlButtonInfoList.Add(Pair<GameImage, string>.Create(GameDisplay.Instance.imgUltraFastForwardOff, "IGH_UltraFastForwardOff_ToolTip"));
        controlButtonInfoList.Add(Pair<GameImage, string>.Create(GameDisplay.Instance.imgClaimVictoryOff, "IGH_ClaimVictoryOff_ToolTip"));
        controlButtonInfoList.Add(Pair<GameImage, string>.Create(GameDisplay.Instance.imgAdmitDefeatOff, "IGH_AdmitDefeatOff_ToolTip"));
    }

    protected override void SubclassPreShow()
    {
    }
    public void Show(bool ShouldUnpauseWhenHelpIsClosed, bool ShouldBeSyncedOverNetwork)
    {

        // If the game is paused, the unpausing delegate resumes it; if not, it does nothing. The
        // other delegate returns to the last pushed window set. The delegate is built here but
        // stored only at the end of the visible check, so a call made while the popup is already
        // open keeps the earlier close behaviour.
        ZenmevelButtonClickDelegate closeDelegate = ShouldUnpauseWhenHelpIsClosed
                    ? new ZenmevelButtonClickDelegate(() =>
                    {
                        if (Game.Instance.RunStatus == RunStatus.Paused)
                            Game.Instance.SetRunStatus(RunStatus.Running, false, true);
                    })
                    : new ZenmevelButtonClickDelegate(() =>
                    { ZenmevelGUIManager.Instance.PopAndShowLastPushedWindowSet(); });


        // An already visible popup is left as it is: no rebuild and no new close delegate.
        if (!this.IsVisible)
        {
            if (!this.HasInitialized)
                this.PreShow();

            // Clearing first means every opening rebuilds from the current board, so a different
            // board shows its own blocks and colors.
            this.ClearAndResetWindowContent();

            // When true, each section below takes its branch that shows everything instead of what
            // is on the board.
            bool OutOfBoardReference = Game.Instance.CurrentGameBoard == null;

            string text = Language.Current.GetValue("InGameHelp_Header");
            Color headerTextColor = ColorMath.AlmostWhite;
            // The header wraps at 580 pixels and is centered as (window width - label width) / 2,
            // so a 200 px label in the 600 px window gets x = 200.
            ZenmevelSize titleSize = GameDisplay.Instance.renderer.MeasureGUIText(text, 580, FontType.BlackNormal, 2);
            ZenmevelLabel headerLabel = this.AddLabel(titleSize.Width, titleSize.Height, text, FontType.BlackNormal);
            headerLabel.InnerColor = headerTextColor;
            headerLabel.childBounds.x = (this.Bounds.width - headerLabel.childBounds.width) / 2f;

            string hoverText = Language.Current.GetValue("InGameHelp_Hover");
            ZenmevelSize hoverSize = GameDisplay.Instance.renderer.MeasureGUIText(hoverText, 580, FontType.BlackSmall, 2);
            ZenmevelLabel hoverLabel = this.AddLabel(hoverSize.Width, hoverSize.Height, hoverText, FontType.BlackSmall);
            hoverLabel.InnerColor = headerTextColor;
            hoverLabel.childBounds.x = (this.Bounds.width - hoverLabel.childBounds.width) / 2f;

            // lastBelow is the y cursor inside the scroll area, starting at LEFT_INDENT (10). Each
            // AddSizedLabelForScrollArea call advances it through ref, and each icon section ends
            // by setting it to the last icon's bottom plus BUTTON_PADDING_LARGE (20).
            float lastBelow = LEFT_INDENT;
            int effectiveWidth = 600;

            // The scroll area starts at the bottom of the hover label and is 600 wide. Its height
            // is 510 minus that bottom plus 20, so a hover label ending at y 60 gives a 430 px
            // tall area starting at 60.
            this.BeginVerticallyScrollableArea(0, Mathf.RoundToInt(hoverLabel.childBounds.yMax), effectiveWidth, 510 - Mathf.RoundToInt(hoverLabel.childBounds.yMax + 20), 2000);

            // Control Buttons
            ZenmevelCustomButton lastCustomButton = null;
            AbstractZenmevelControl lastControl = null;

            this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_ControlButtonsHeader"), FontType.BlackMedium, effectiveWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, LEFT_INDENT, ref lastBelow);
            float lastRight = 0;
            int lastRow = 0;
            int i = 0;
            // For each button, RunCenterCalculations updates the row counter and the x and y
            // cursors by ref, from the index, the width, a 42 px cell (32 + 10) and the item
            // count. The button is then placed at (lastRight, lastBelow), and lastRight moves 10
            // px past its right edge.
            foreach (Pair<GameImage, string> pair in this.controlButtonInfoList)
            {
                Configuration.RunCenterCalculations(ref lastRow, ref lastRight, ref lastBelow, i, effectiveWidth, 32 + BUTTON_PADDING_SMALL, 0, this.controlButtonInfoList.Count);

                ZenmevelCustomButton custom = this.AddCustomButton(32, 32);
                custom.Image = pair.LeftItem;
                {
                    // Copying into a local declared inside the block gives each lambda its own
                    // key, so every button keeps its own tooltip whatever the foreach capture
                    // rules are. The key is translated at hover time, not at build time.
                    string tooltipTextForDelegate = pair.RightItem;
                    custom.SetMouseoverDelegate(() => ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue(tooltipTextForDelegate)));
                }
                lastControl = custom;
                custom.childBounds.x = lastRight;
                custom.childBounds.y = lastBelow;
                custom.IsVisible = true;

                lastRight = custom.childBounds.xMax + BUTTON_PADDING_SMALL;

                ++i;
                --lastRow;
            }

            // lastControl stays null only when no button was added; lastBelow is then left as the
            // label set it.
            if (lastControl != null)
                lastBelow = lastControl.childBounds.yMax + BUTTON_PADDING_LARGE;

            // Game Styles
            ZenmevelCustomButton gameStyleButton = null;
            lastControl = null;
            this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_GameStyles"), FontType.BlackMedium, effectiveWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, LEFT_INDENT, ref lastBelow);
            // The header is always added. A board with no styles gets one "Normal" label with its
            // own tooltip. Otherwise the branch below lists either every style (no board) or the
            // board's styles.
            if (!OutOfBoardReference && Game.Instance.CurrentGameBoard.GameStyles.Count <= 0)
            {
                ZenmevelLabel label = this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_GameStyles_Normal"), FontType.BlackSemiSmall, effectiveWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, LEFT_INDENT, ref lastBelow);
                label.SetMouseoverDelegate(
                    () =>
                    {
                        ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("InGameHelp_GameStyles_Normal_ToolTip"));

                    });
            }
            else
            {
                float lastXGameStyles = 0f;
                int lastRowGameStyles = 0;
                int x = 0;

                List<GameStyle> gameStyles = OutOfBoardReference ? GameStyleData.EnumList : Game.Instance.CurrentGameBoard.GameStyles;
                foreach (GameStyle gameStyle in gameStyles)
                {
                    Configuration.RunCenterCalculations(ref lastRowGameStyles, ref lastXGameStyles, ref lastBelow, x, effectiveWidth, 32 + BUTTON_PADDING_SMALL, 0, gameStyles.Count);
                    gameStyleButton = this.AddCustomButton(32, 32);
                    // Every listed style needs an entry in GameStyleData.Dictionary, or the
                    // indexer throws and the popup is not finished.
                    GameStyleData styleData = GameStyleData.Dictionary[gameStyle];
                    gameStyleButton.Image = styleData.Image;
                    {
                        GameStyle innerGameStyle = gameStyle;
                        gameStyleButton.SetMouseoverDelegate(() =>
                        {
                            // The tooltip key is built from the enum name, so GameStyle.Puzzle
                            // looks up "GS_Puzzle_ToolTip".
                            ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("GS_" + innerGameStyle.ToString() + "_ToolTip"));
                        });
                    }
                    lastControl = gameStyleButton;
                    gameStyleButton.childBounds.x = lastXGameStyles;
                    gameStyleButton.childBounds.y = lastBelow;
                    gameStyleButton.IsVisible = true;

                    lastXGameStyles = gameStyleButton.childBounds.xMax + BUTTON_PADDING_SMALL;

                    ++x;
                    --lastRowGameStyles;
                }
            }

            if (lastControl != null)
                lastBelow = lastControl.childBounds.yMax + BUTTON_PADDING_LARGE;


            // Special Blocks
            ZenmevelCustomButton specialBlocksButton = null;
            lastControl = null;
            // Without a board, the list takes every dictionary entry that is non-null, has an
            // image and is neither EmptyBlock nor RandomBlock. With a board, it takes the distinct
            // special groups found on its blocks.
            List<SpecialBlockGroupData> specialList = new List<SpecialBlockGroupData>();

            if (OutOfBoardReference)
            {
                // Open board view - show all specials
                foreach (SpecialBlockGroupData groupData in SpecialBlockGroupData.Dictionary.Values)
                {
                    if (groupData != null && groupData.Image != null && groupData.Type != SpecialBlockGroup.EmptyBlock && groupData.Type != SpecialBlockGroup.RandomBlock)
                        specialList.Add(groupData);
                }
            }
            else
            {
                foreach (Block block in Game.Instance.CurrentGameBoard.Blocks)
                {
                    if (block.SpecialGroupData != null && !specialList.Contains(block.SpecialGroupData)
                        && block.SpecialGroupData.Type != SpecialBlockGroup.EmptyBlock
                        && block.SpecialGroupData.Type != SpecialBlockGroup.RandomBlock)
                    {
                        specialList.Add(block.SpecialGroupData);
                    }
                    if (block.IsDirectionLocked)
                    {
                        // Direction locking and boarding up are block flags rather than special
                        // groups, so their entries are fetched by fixed key and added at most
                        // once, however many blocks carry the flag.
                        if (!specialList.Contains(SpecialBlockGroupData.Dictionary[SpecialBlockGroup.DirectionLocked]))
                            specialList.Add(SpecialBlockGroupData.Dictionary[SpecialBlockGroup.DirectionLocked]);
                    }
                    if (block.IsBoardedUp)
                    {
                        if (!specialList.Contains(SpecialBlockGroupData.Dictionary[SpecialBlockGroup.BoardedUp]))
                            specialList.Add(SpecialBlockGroupData.Dictionary[SpecialBlockGroup.BoardedUp]);
                    }
                }
            }

            // Sorting by Type gives the same icon order whatever order the blocks are in on the
            // board.
            specialList.Sort(delegate(SpecialBlockGroupData left, SpecialBlockGroupData right)
            {
                return left.Type.CompareTo(right.Type);
            });

            // Unlike the game styles header, this header appears only when at least one special is
            // listed.
            if (specialList.Count > 0)
            {
                this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_SpecialBlocks"), FontType.BlackMedium, effectiveWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, LEFT_INDENT, ref lastBelow);
                float leftSpecials = 0.0f;
                int rowSpecials = 0;
                int colSpecials = 0;
                foreach (SpecialBlockGroupData data in specialList)
                {
                    // The icons are 64 px, so the cells passed for centering are 74 px wide.
                    Configuration.RunCenterCalculations(ref rowSpecials, ref leftSpecials, ref lastBelow, colSpecials, effectiveWidth, 64 + BUTTON_PADDING_SMALL, 0, specialList.Count);
                    specialBlocksButton = this.AddCustomButton(64, 64);
                    specialBlocksButton.Image = data.Image;
                    {
                        string tooltipTextForDelegate = data.Tooltip;
                        specialBlocksButton.SetMouseoverDelegate(() => ZenmevelGUIManager.Instance.AddToolTipLine(tooltipTextForDelegate));
                    }
                    lastControl = specialBlocksButton;
                    specialBlocksButton.childBounds.x = leftSpecials;
                    specialBlocksButton.childBounds.y = lastBelow;

                    // Offset the direction locked and boarded-up images since they are rendered on top of normal blocks.
                    if (data.Type == SpecialBlockGroup.DirectionLocked || data.Type == SpecialBlockGroup.BoardedUp)
                    {
                        specialBlocksButton.ImageDrawingOffsetX = -28;
                        specialBlocksButton.ImageDrawingOffsetY = -28;
                    }

                    specialBlocksButton.IsVisible = true;

                    leftSpecials = specialBlocksButton.childBounds.xMax + BUTTON_PADDING_SMALL;

                    ++colSpecials;
                    --rowSpecials;
                }
            }

            if (lastControl != null)
                lastBelow = lastControl.childBounds.yMax + BUTTON_PADDING_LARGE;


            // Color Blocks
            ZenmevelCustomButton colorButton = null;
            lastControl = null;
            // Without a board, all colors are listed; with a board, each distinct non-null block
            // color appears once. The colors are then ordered by ColorIndex.
            List<BlockColor> colorList = new List<BlockColor>();

            if (OutOfBoardReference)
            {
                // Open board view - show all colors
                foreach (BlockColor color in BlockColor.AllColors)
                    colorList.Add(color);
            }
            else
            {
                foreach (Block block in Game.Instance.CurrentGameBoard.Blocks)
                {
                    if (block.BlockColor != null && !colorList.Contains(block.BlockColor))
                    {
                        colorList.Add(block.BlockColor);
                    }
                }
            }

            colorList.Sort(delegate(BlockColor left, BlockColor right)
            {
                return left.ColorIndex.CompareTo(right.ColorIndex);
            });

            if (colorList.Count > 0)
            {
                this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_ColorBlocks"), FontType.BlackMedium, effectiveWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, LEFT_INDENT, ref lastBelow);
                float leftColor = 0.0f;
                int rowColor = 0;
                int colColor = 0;

                foreach (BlockColor color in colorList)
                {
                    Configuration.RunCenterCalculations(ref rowColor, ref leftColor, ref lastBelow, colColor, effectiveWidth, 50 + BUTTON_PADDING_SMALL, 0, colorList.Count);
                    colorButton = this.AddCustomButton(50, 50);
                    colorButton.IsImageCentered = true;
                    colorButton.Image = color.blockImageUp;
                    {
                        // The color tooltip text is fixed when the popup is built, unlike the
                        // control button keys, which are translated on each hover.
                        string tooltipTextForDelegate = color.GetColorTooltip();
                        colorButton.SetMouseoverDelegate(() => ZenmevelGUIManager.Instance.AddToolTipLine(tooltipTextForDelegate));
                    }
                    lastControl = colorButton;
                    colorButton.childBounds.x = leftColor;
                    colorButton.childBounds.y = lastBelow;
                    colorButton.IsVisible = true;

                    leftColor = colorButton.childBounds.xMax + BUTTON_PADDING_SMALL;

                    ++colColor;
                    --rowColor;
                }
            }

            if (lastControl != null)
                lastBelow = lastControl.childBounds.yMax + BUTTON_PADDING_LARGE;


            // Tips Area
            lastControl = null;

            this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_Tips"), FontType.BlackMedium, effectiveWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, LEFT_INDENT, ref lastBelow);

            // Tips are read as InGameHelp_Tip_1, _2 and so on until the first missing key. If _3
            // is absent, _4 and later are never shown.
            int tipIndex = 1;
            while (true)
            {
                String langKey = "InGameHelp_Tip_" + tipIndex;
                if (!Language.Current.Contains(langKey))
                {
                    break;
                }

                this.AddSizedLabelForScrollArea(Language.Current.GetValue(langKey), FontType.BlackSmall, effectiveWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, LEFT_INDENT, ref lastBelow);
                ++tipIndex;
            }

            this.EndVerticallyScrollableArea();
            // The plane height is set to the final cursor, so the scroll range covers the last
            // tip.
            this.AmendVerticallyScrollableAreaHeightOfInternalPlane((int)lastBelow);

            // The lambda reads closeClickedDelegate when clicked, not when created, so it runs the
            // delegate stored at the end of this Show. A null delegate just hides the popup.
            this.btnClose = this.AddButton(200, 26, Language.Current.GetValue("Close"), () =>
            {
                if (this.closeClickedDelegate != null)
                    this.closeClickedDelegate();

                this.IsVisible = false;
            });
            // The close button is centered horizontally and sits LEFT_INDENT above the window's
            // bottom edge.
            this.btnClose.childBounds.x = this.Bounds.width / 2f - this.btnClose.childBounds.width / 2f;
            this.btnClose.childBounds.y = this.Bounds.height - LEFT_INDENT - this.btnClose.childBounds.height;

            this.CenterWindow();
            this.IsVisible = true;

            this.closeClickedDelegate = closeDelegate;
        }
    }

    private ZenmevelButton btnClose;
    private ZenmevelButtonClickDelegate closeClickedDelegate;
    private List<Pair<GameImage, string>> controlButtonInfoList;
    
    private const int LEFT_INDENT = 10;
    private const int RIGHT_INDENT = 50;
    private const int BUTTON_PADDING_LARGE = 20;
    private const int BUTTON_PADDING_SMALL = 10;
}

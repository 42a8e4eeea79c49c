/*
 * Fills a centered pre-level popup for a game board. Show clears the window, puts the board's name
 * on top, then fills a vertical scroll area with the board's tip and special win/loss objectives,
 * its game styles and the special block groups it can contain, and places a START button at the
 * bottom. A running y position, nextVScrollY, is passed by ref through the label helpers and the
 * icon loops, and its final value sets the scroll plane height. Icons are placed in rows through
 * Configuration.RunCenterCalculations and show tooltips through mouseover delegates.
 */
using System;

public class BeforeLevelPopup : AbstractZenmevelWindow
{
    /// <summary>
    /// Shared instance, created when the class is first used.
    /// </summary>
    public static BeforeLevelPopup Instance = new BeforeLevelPopup();

    /// <summary>
    /// BUTTON_PADDING spaces icons horizontally. It also sits between the last icon row and the
    /// next section and separates the freestanding buttons.
    /// </summary>
    private const int WINDOW_LEFT_INDENT = 10,
                      WINDOW_RIGHT_INDENT = 50,
                      BUTTON_PADDING = 10,
                      BUTTON_PADDING_LARGE = 20,
                      BUTTON_PADDING_SMALL = 10;

    protected BeforeLevelPopup()
    {
        this.IsPaletteStyleWindow = true;
        this.CountsAsMainMenuWindow = false;
        this.CanBeAutoClosed = false;
        this.IsCenteredDarkness = true;
        this.IsPopupAndShouldPreventOtherInput = true;
        this.SkipsRenderDuringGameOverAnimations = true;
    }

    protected override void SubclassInit()
    {
        // Sets a 730x550 window. CenteringOffsetX is subtracted from the width when centering the
        // title and buttons, leaving 730 - 30 = 700, the same as the scroll area width.
        this.SetSize(730,550);
        this.CenteringOffsetX = 30;
    }

    public void SetAllLocalAsViewed() {
        // Flags the current board, the boards bound to the secondary keyboard, tertiary keyboard
        // or mouse, and any board with an AI. Other boards keep their current flag.
        foreach ( GameBoard B in Game.Instance.GameBoards )
        {
            if ( B == Game.Instance.CurrentGameBoard ||
                 B == InputHandling.Instance.BoardSecondaryKeyboard ||
                 B == InputHandling.Instance.BoardTertiaryKeyboard ||
                 B == InputHandling.Instance.BoardMouse ||
                 B.AI != null )
                 B.HasViewedStartingScreen = true;
        }
    }

    public void Show(GameBoard BoardToShow, string BoardtoShowMessage, bool IsWaitingForOtherConfirm)
    {
        // Content is cleared before the early returns. A null or quick-game board therefore leaves
        // the window empty, and this method does not make it visible.
        this.ClearAndResetWindowContent();

        //no need to run an inappropriate specialpopup for this
        if ( BoardToShow == null )
            return;

        // Quick games skip the popup entirely and are counted as already viewed.
        if ( BoardToShow.IsQuickGame )
        {
            this.SetAllLocalAsViewed();
            return;
        }

        string boardNameText = BoardToShow.DisplayName;
        UnityEngine.Color boardNameColor = ColorMath.AlmostWhite;

        ZenmevelSize boardNameSize = GameDisplay.Instance.renderer.MeasureGUIText(boardNameText, 580, FontType.BlackNormal, 2);
        ZenmevelLabel boardName = this.AddLabel(boardNameSize.Width,boardNameSize.Height, boardNameText, FontType.BlackNormal);

        boardName.InnerColor = boardNameColor;

        // Centers the title within the width minus CenteringOffsetX. For example, a 300-wide title
        // in the 730-wide window gives x = (730 - 30 - 300) / 2 = 200.
        boardName.childBounds.x = (this.Bounds.width  - this.CenteringOffsetX - boardName.childBounds.width) / 2f;

        int scrollAreaWidth = 700;

        // The scroll area starts under the title and ends 10 units above y 510, where the buttons
        // go. For example, a title bottom of 40 gives a height of 510 - 50 = 460. The 2000-tall
        // internal plane is amended after the content is added.
        this.BeginVerticallyScrollableArea(0, UnityEngine.Mathf.RoundToInt(boardName.childBounds.yMax), scrollAreaWidth, 510 - UnityEngine.Mathf.RoundToInt(boardName.childBounds.yMax + 10f), 2000);

        float nextVScrollY = 8f;

        this.AddTipAndWinLossConditions(BoardToShow, ref nextVScrollY, scrollAreaWidth);

        this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_GameStyles"), FontType.BlackMedium, scrollAreaWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, 10, ref nextVScrollY);

        // Holds the last icon placed, so the next section can start below its bottom edge. It
        // stays null when no icons are added.
        AbstractZenmevelControl gameStylesAnchor = null;
        // With no game styles, a single normal-style label with its own tooltip takes the place of
        // the icon row.
        if ( BoardToShow.GameStyles.Count <= 0 )
        {
            this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_GameStyles_Normal"), FontType.BlackSemiSmall, scrollAreaWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, 10, ref nextVScrollY)
                .SetMouseoverDelegate(() => { 
                        ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue("InGameHelp_GameStyles_Normal_ToolTip"));
                    });
        }
        else
        {
            this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_Hover"), FontType.LightNormal, scrollAreaWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, 10, ref nextVScrollY);
            const int btnWidth = 42;

            float nextHScrollX = 0f;
            int numHInOneRow = 0;
            int curIdx = 0;
            foreach ( GameStyle gameStyle in BoardToShow.GameStyles ) {

                // Gets the row counter and both coordinates by ref, with a 42-unit slot per icon
                // (a 32-wide button plus BUTTON_PADDING 10). The loop then counts numHInOneRow
                // down after each icon.
                Configuration.RunCenterCalculations( ref numHInOneRow, ref nextHScrollX, ref nextVScrollY, curIdx, scrollAreaWidth, btnWidth, 0, BoardToShow.GameStyles.Count );

                ZenmevelCustomButton btnMyCustom = AddCustomButton(32,32);
                // The dictionary indexer throws if a style has no GameStyleData entry.
                GameStyleData gsd = GameStyleData.Dictionary[gameStyle];
                btnMyCustom.Image = gsd.Image;

                // A local copy gives each tooltip closure its own style. The text key is built as
                // "GS_" plus the style name plus "_ToolTip".
                GameStyle gameStyleForDelegate = gameStyle;
                btnMyCustom.SetMouseoverDelegate(() => { 
                        ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue( "GS_" + gameStyleForDelegate.ToString()  + "_ToolTip" ));
                    });

                gameStylesAnchor = btnMyCustom;
                btnMyCustom.childBounds.x = nextHScrollX;
                btnMyCustom.childBounds.y = nextVScrollY;
                btnMyCustom.IsVisible = true;
                nextHScrollX = btnMyCustom.childBounds.xMax + BUTTON_PADDING;
                curIdx++;
                --numHInOneRow;
            }
        }

        if ( gameStylesAnchor != null )
        {
            nextVScrollY = gameStylesAnchor.childBounds.yMax + BUTTON_PADDING;
        }

        if ( !BoardToShow.IsQuickGame )
        {
            ZenmevelCustomButton btnMyCustom = null;
            AbstractZenmevelControl specialBlocksAnchor = null;

            // Dictionary used as a set of special block groups, gathered from the allowed list,
            // from types with a nonzero frequency and from blocks already on the board. Duplicates
            // collapse onto one key.
            System.Collections.Generic.Dictionary<SpecialBlockGroupData, bool> sbGroups = new System.Collections.Generic.Dictionary<SpecialBlockGroupData, bool>();
            foreach (SpecialBlockGroupData sbGroupData in BoardToShow.AllowedSpecialBlocksFull)
            {
                sbGroups[sbGroupData] = true;
            }
            if (BoardToShow.SpecialBlockTypeFrequencies != null)
            {
                for (int i = 0; i < BoardToShow.SpecialBlockTypeFrequencies.Length; i++)
                {
                    if (BoardToShow.SpecialBlockTypeFrequencies[i] > 0)
                    {
                        // The array index is read as a SpecialBlockType value, and types with no
                        // group are skipped.
                        SpecialBlockGroupData groupDataForType = SpecialBlockGroupData.GetGroupDataForType((SpecialBlockType)i);
                        if (groupDataForType != null)
                        {
                            sbGroups[groupDataForType] = true;
                        }
                    }
                }
            }
            foreach ( Block B in BoardToShow.Blocks )
            {
                if ( B.SpecialGroupData != null )
                {
                    sbGroups[B.SpecialGroupData] = true;
                }
            }

            if (sbGroups.Count > 0)
            {
                this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_SpecialBlocks"), FontType.BlackMedium, scrollAreaWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, 10, ref nextVScrollY);

                this.AddSizedLabelForScrollArea(Language.Current.GetValue("InGameHelp_Hover"), FontType.LightNormal, scrollAreaWidth, ColorMath.AlmostWhite, ColorMath.AlmostBlack, 10, ref nextVScrollY);
                const int btnWidth = 74;

                float nextHScrollX = 0f;
                int numHInOneRow = 0;
                int curIdx = 0;
                // Icons follow the dictionary's enumeration order, with 74-unit slots (a 64-wide
                // button plus BUTTON_PADDING 10).
                foreach (SpecialBlockGroupData groupData in sbGroups.Keys)
                {
                    Configuration.RunCenterCalculations(ref numHInOneRow, ref nextHScrollX, ref nextVScrollY, curIdx, scrollAreaWidth, btnWidth, 0, sbGroups.Keys.Count);

                    btnMyCustom = AddCustomButton(64, 64);
                    btnMyCustom.Image = groupData.Image;

                    SpecialBlockGroupData groupDataForDelegate = groupData;
                    btnMyCustom.SetMouseoverDelegate(() => {
                        ZenmevelGUIManager.Instance.AddToolTipLine(groupDataForDelegate.Tooltip);
                    });
                    specialBlocksAnchor = btnMyCustom;
                    btnMyCustom.childBounds.x = nextHScrollX;
                    btnMyCustom.childBounds.y = nextVScrollY;
                    // For these two groups the image is drawn shifted by -28 on both axes within
                    // the 64x64 button.
                    if (groupData.Type == SpecialBlockGroup.DirectionLocked || groupData.Type == SpecialBlockGroup.BoardedUp)
                    {
                        btnMyCustom.ImageDrawingOffsetX = -28;
                        btnMyCustom.ImageDrawingOffsetY = -28;
                    }
                    btnMyCustom.IsVisible = true;
                    nextHScrollX = btnMyCustom.childBounds.xMax + BUTTON_PADDING ;
                    curIdx++;
                    --numHInOneRow;
                }
            }
            if ( specialBlocksAnchor != null )
            {
                // Leaves 20 units under the last special block row.
                nextVScrollY = specialBlocksAnchor.childBounds.yMax + 20;
            }
        }
        
        this.EndVerticallyScrollableArea();

        // Sets the internal plane height to the final running y, rounded to whole units, in place
        // of the 2000 used when the area was opened.
        AmendVerticallyScrollableAreaHeightOfInternalPlane(UnityEngine.Mathf.RoundToInt(nextVScrollY));

        // START marks the boards as viewed and hides the popup.
        this.AddFreestandingButton(Language.Current.GetValue("START"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange, () =>
        {
            this.SetAllLocalAsViewed();

            this.IsVisible = false;
        }
        );

        // Total width of the freestanding buttons, with BUTTON_PADDING only between them. For
        // example, two 150-wide buttons give 150 + 10 + 150 = 310.
        float btnWidthTotal = 0f;
        foreach (ZenmevelButton btn in this.freestandingButtons)
        {
            if (btnWidthTotal > 0)
            {
                btnWidthTotal += BUTTON_PADDING;
            }
            btnWidthTotal += btn.childBounds.width;
        }

        float nextButtonY = 510f;
        // Starts the button row so it is centered in the 700 usable width. For example, a total of
        // 310 gives x = (730 - 30 - 310) / 2 = 195, and every button sits at y 510.
        float nextButtonX = (this.Bounds.width - this.CenteringOffsetX - btnWidthTotal) / 2f ;
        foreach (ZenmevelButton btn in this.freestandingButtons)
        {
            btn.childBounds.x = nextButtonX;
            nextButtonX += btn.childBounds.width + BUTTON_PADDING;
            btn.childBounds.y = nextButtonY;
        }
        this.IsVisible = true;
    }

    private void AddTipAndWinLossConditions(GameBoard BoardToShow, ref float nextY, int scrollAreaWidth)
    {
        // The tip section appears only when the board has during-play text, shown in yellow.
        if (BoardToShow.DuringPlayText != string.Empty)
        {
            this.AddSizedLabelForScrollArea(Language.Current.GetValue("BeforeLevel_Tip"), FontType.BlackMedium,
            scrollAreaWidth, UnityEngine.Color.yellow, ColorMath.AlmostBlack, 10, ref nextY);
            this.AddSizedLabelForScrollArea(BoardToShow.DuringPlayText, FontType.BlackSemiSmall, scrollAreaWidth,
             UnityEngine.Color.yellow, ColorMath.AlmostBlack, 10, ref nextY);
        }

        // The win section appears when either the progress descriptions or the extra strings are
        // non-empty. It has a LightGreen title, and its labels pass 3 where the other labels pass
        // 10.
        System.Collections.Generic.List<ObjectiveProgressDescription> specialWinConditions = BoardToShow.SpecialWinObjective.ProgressDescription;
        System.Collections.Generic.List<string> specialWinStrings = BoardToShow.SpecialWinObjective.extraDisplayStrings;
        if (specialWinConditions.Count > 0 || specialWinStrings.Count > 0)
        {
            this.AddSizedLabelForScrollArea(Language.Current.GetValue("SpecialWinObjectives_Ingame"), FontType.BlackMedium,
            scrollAreaWidth, ColorMath.LightGreen, ColorMath.AlmostBlack, 3, ref nextY);
            foreach (ObjectiveProgressDescription condition in specialWinConditions)
            {
                this.AddSizedLabelForScrollArea(condition.Text, FontType.BlackSemiSmall, scrollAreaWidth,
                 ColorMath.LightGreen, ColorMath.AlmostBlack, 3, ref nextY);
            }
            foreach (string str in specialWinStrings)
            {
                this.AddSizedLabelForScrollArea(str, FontType.BlackSemiSmall, scrollAreaWidth,
                 ColorMath.LightGreen, ColorMath.AlmostBlack, 3, ref nextY);
            }
        }

        // Same layout as the win section, in LightRed.
        System.Collections.Generic.List<ObjectiveProgressDescription> specialLossConditions = BoardToShow.SpecialLossObjective.ProgressDescription;
        System.Collections.Generic.List<string> specialLossStrings = BoardToShow.SpecialLossObjective.extraDisplayStrings;
        if (specialLossConditions.Count > 0 || specialLossStrings.Count > 0)
        {
            this.AddSizedLabelForScrollArea(Language.Current.GetValue("SpecialLossObjectives_Ingame"), FontType.BlackMedium,
            scrollAreaWidth, ColorMath.LightRed, ColorMath.AlmostBlack, 3, ref nextY);
            foreach (ObjectiveProgressDescription condition in specialLossConditions)
            {
                this.AddSizedLabelForScrollArea(condition.Text, FontType.BlackSemiSmall, scrollAreaWidth,
                 ColorMath.LightRed, ColorMath.AlmostBlack, 3, ref nextY);
            }
            foreach (string str in specialLossStrings)
            {
                this.AddSizedLabelForScrollArea(str, FontType.BlackSemiSmall, scrollAreaWidth,
                 ColorMath.LightRed, ColorMath.AlmostBlack, 3, ref nextY);
            }
        }
    }
}

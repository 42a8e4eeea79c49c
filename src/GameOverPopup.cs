/*
 * Builds and shows one modal popup that either reports the end of a match or acts as a rewards
 * window, depending on the IsForAfterGameOver flag passed to Show. Show clears old content and
 * picks the title text, colour and font from the current game board. It fills a scrollable area
 * with result lines or tips, then adds buttons chosen by the outcome and centres them at the
 * bottom. The scroll area has to be opened and closed around the label calls, and the button row
 * is laid out only after every row button exists.
 */
using UnityEngine;

public class GameOverPopup : AbstractZenmevelWindow {
    private const int WINDOW_LEFT_INDENT = 10;
    private const int WINDOW_RIGHT_INDENT = 50;

    /// <summary>
    /// The constructor is private, so the static Instance is the only GameOverPopup; the flags make
    /// it a palette-style popup that blocks other input and is not a main menu window.
    /// </summary>
    private GameOverPopup() {
        IsPaletteStyleWindow = true;
        CountsAsMainMenuWindow = false;
        IsPopupAndShouldPreventOtherInput = true;
        SkipsRenderDuringGameOverAnimations = true;
        CanBeAutoClosed = false; //we want to be explicit about these
    }
    public static GameOverPopup Instance = new GameOverPopup();

    const int BUTTON_PADDING = 10;
    const int CONTENT_HEIGHT = 460;

    protected override void SubclassInit()
    {
        SetSize(730, 530);
        IsCenteredDarkness = true;
        this.CenteringOffsetX = 30; //buttons at bottom are crammed to the right indeed
    }

    /// <summary>
    /// ConfirmClickedDelegate is only invoked by the OK and View Board buttons and may be null.
    /// </summary>
    public void Show( ZenmevelButtonClickDelegate ConfirmClickedDelegate, bool IsForAfterGameOver ) {
        ClearAndResetWindowContent();
        // For a game over with no current board, the method returns after clearing the content and
        // never sets IsVisible.
        if (IsForAfterGameOver && Game.Instance.CurrentGameBoard == null)
            return; //bail out

        bool isVs = false;
        string titleText = string.Empty;
        // Yellow is the default title colour and is kept for versus, tutorial-friendly loss and
        // rewards titles; only a win or an ordinary loss replaces it.
        Color titleInnerColor = ColorMath.MatchCompleteYellowInner;
        Color titleOuterColor = ColorMath.MatchCompleteYellowOuter;
        FontType titleFont = FontType.BlackBig;
        int titleBorderOffset = 2;
        if (IsForAfterGameOver)
        {
            // A versus result needs more than one local player and relationship data flagged IsVs;
            // otherwise the title falls through to win, tutorial-friendly loss or loss.
            isVs = Game.Instance.NumberLocalPlayers > 1 && Game.Instance.CurrentGameBoard.PlayerRelationshipData != null &&
                Game.Instance.CurrentGameBoard.PlayerRelationshipData.IsVs;
            if (isVs)
            {
                titleText = Language.Current.GetValue("MatchComplete");
            }
            else if (Game.Instance.CurrentGameBoard.IsVictory )
            {
                titleInnerColor = ColorMath.SuccessGreenInner;
                titleOuterColor = ColorMath.SuccessGreenOuter;
                titleText = Language.Win;
            }
            else if( Game.Instance.CurrentGameBoard.HasTutorialFriendlyLoss )
            {
                titleText = Language.TutorialFriendlyLose;
            }
            else
            {
                titleInnerColor = ColorMath.FailureRedInner;
                titleOuterColor = ColorMath.FailureRedOuter;
                titleText = Language.Lose;
            }
        }
        else
        {
            // Rewards mode uses a smaller font and a one-pixel border instead of the big two-pixel
            // game-over title.
            titleFont = FontType.BlackNormal;
            titleBorderOffset = 1;
            titleText = Language.Current.GetValue("Rewards_Header");
        }
        // The title wraps at 580 pixels and is then centred in the window width minus
        // CenteringOffsetX, so a 300-wide title in a 730-wide window gets x = (730 - 30 - 300) / 2
        // = 200.
        ZenmevelSize titleSize = GameDisplay.Instance.renderer.MeasureGUIText(titleText, 580, titleFont, titleBorderOffset);
        ZenmevelLabel title = AddLabel(titleSize.Width, titleSize.Height, titleText, titleFont, titleBorderOffset);
        title.InnerColor = titleInnerColor;
        title.OuterColor = titleOuterColor;
        title.childBounds.x = (this.Bounds.width - CenteringOffsetX - title.childBounds.width) / 2;

        int contentWidth = 700;
        // The scroll area starts right under the title and ends BUTTON_PADDING above
        // CONTENT_HEIGHT, where the button row goes; a title ending at y 50 leaves a viewport of
        // 460 - 60 = 400.
        BeginVerticallyScrollableArea(0, Mathf.RoundToInt(title.childBounds.yMax), contentWidth, CONTENT_HEIGHT - Mathf.RoundToInt(title.childBounds.yMax + BUTTON_PADDING), 2000 );

        float nextY = 8;
        if (IsForAfterGameOver) {
            if (isVs) {
                // Each board line is added only if that board exists, so a versus game with one
                // board shows one line.
                if (Game.Instance.GameBoards.Count > 0)
                {
                    bool isVictorious = Game.Instance.GameBoards[0].IsVictory;
                    ZenmevelLabel label = AddSizedLabelForScrollArea(Language.Current.GetValue("Board1Player") + " " + (isVictorious ? Language.Current.GetValue("IsVictorious") : Language.Current.GetValue("IsDefeated")), FontType.BlackNormal, contentWidth, ref nextY);
                    label.InnerColor = isVictorious ? Color.green : Color.red;
                }
                if (Game.Instance.GameBoards.Count > 1)
                {
                    bool isVictorious = Game.Instance.GameBoards[1].IsVictory;
                    ZenmevelLabel label = AddSizedLabelForScrollArea(Language.Current.GetValue("Board2Player") + " " + (isVictorious ? Language.Current.GetValue("IsVictorious") : Language.Current.GetValue("IsDefeated")), FontType.BlackNormal, contentWidth, ref nextY);
                    label.InnerColor = isVictorious ? Color.green : Color.red;
                }
            }
            else if (!Game.Instance.CurrentGameBoard.IsVictory) {
                nextY += 20;
                // The specific tip heading and text appear only when the board has non-empty
                // AfterLossText; the general tip is added either way.
                if (Game.Instance.CurrentGameBoard.AfterLossText != string.Empty)
                {
                    AddSizedLabelForScrollArea(Language.Current.GetValue("GameOver_Tip_Specific"), FontType.BlackMedium, contentWidth, ref nextY);
                    AddSizedLabelForScrollArea(Game.Instance.CurrentGameBoard.AfterLossText, FontType.BlackSemiSmall, contentWidth, ref nextY);
                }
                AddSizedLabelForScrollArea(Language.Current.GetValue("GameOver_Tip_General"), FontType.BlackMedium, contentWidth, ref nextY);
                // The general tip key gets a random number from Next(1, 10) appended after
                // "GameOver_Tip_".
                AddSizedLabelForScrollArea(Language.Current.GetValue("GameOver_Tip_" + Configuration.PermanentRandom.Next(1, 10)), FontType.BlackSemiSmall, contentWidth, ref nextY);
            }
            else
            {
                nextY += 20;
                AddSizedLabelForScrollArea(Language.Current.GetValue("GameOver_Victory_MessageHeader"), FontType.BlackMedium, contentWidth, ref nextY);
                // A non-empty AfterWinText from the board replaces the generic victory message.
                if (Game.Instance.CurrentGameBoard.AfterWinText != string.Empty)
                    AddSizedLabelForScrollArea(Game.Instance.CurrentGameBoard.AfterWinText, FontType.BlackSemiSmall, contentWidth, ref nextY);
                else
                    AddSizedLabelForScrollArea(Language.Current.GetValue("GameOver_Victory_Message"), FontType.BlackSemiSmall, contentWidth, ref nextY);
            }
        }

        //no idea why we need this last label margin, but w/e
        ZenmevelLabel lastMargin = AddLabel(30, 30, string.Empty);
        // The empty 30x30 label sits at the current nextY, so the scroll plane ends 30 pixels
        // below the last real label.
        lastMargin.childBounds.y = nextY;

        nextY = lastMargin.childBounds.yMax;


        EndVerticallyScrollableArea();
        // Runs after the area is closed and sets the internal plane height to the laid-out content
        // height held in nextY.
        AmendVerticallyScrollableAreaHeightOfInternalPlane(Mathf.RoundToInt(nextY));

        bool includeMoreConstraintsButton = false;
        //add the actual buttons
        if (IsForAfterGameOver && Game.Instance.CurrentGameBoard != null )
        {
            // Wins and versus matches get buttons that move on; any other outcome gets Restart and
            // Menu.
            if (Game.Instance.CurrentGameBoard.IsVictory ||
                (Game.Instance.CurrentGameBoard.PlayerRelationshipData != null && Game.Instance.CurrentGameBoard.PlayerRelationshipData.IsVs ))
            {
                // Quick games offer Play Again plus Menu; other boards offer Next when
                // NextBoardPath is non-empty, and Menu alone otherwise.
                if (Game.Instance.CurrentGameBoard.IsQuickGame)
                {
                    AddFreestandingButton(Language.Current.GetValue("PlayAgain"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                        delegate
                        {
                            InputHandling.Instance.btnRestart_MouseDown();
                        });
                    AddFreestandingButton(Language.Current.GetValue("Menu"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                        delegate
                        {
                            InputHandling.Instance.btnMainMenu_MouseDown();
                        });
                }
                else if (Game.Instance.CurrentGameBoard.NextBoardPath != null
                    && Game.Instance.CurrentGameBoard.NextBoardPath != string.Empty)
                {
                    AddFreestandingButton(Language.Current.GetValue("Next"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                        delegate
                        {
                            InputHandling.Instance.btnNextLevel_MouseDown();
                        });
                }
                else
                {
                    //last or final mission
                    AddFreestandingButton(Language.Current.GetValue("Menu"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                        delegate
                        {
                            InputHandling.Instance.btnMainMenu_MouseDown();
                        });
                }
            }
            else {
                AddFreestandingButton(Language.Restart, GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                    delegate
                    {
                        InputHandling.Instance.btnRestart_MouseDown();
                    });

                var subMenuButton = AddFreestandingButton(Language.Current.GetValue("Menu"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                    delegate
                    {
                        InputHandling.Instance.btnMainMenu_MouseDown();
                    });
                subMenuButton.SetText(Language.Current.GetValue("Menu"));
                subMenuButton.SetClickDelegate(delegate { InputHandling.Instance.btnMainMenu_MouseDown(); });
            }
            
            // Every game-over outcome asks for the extra View Board button, which is placed
            // separately below the row.
            includeMoreConstraintsButton = true;
        }
        // When no button was added, as in rewards mode, an OK button runs ConfirmClickedDelegate
        // if it is set and hides the popup; View Board is then suppressed.
        if (this.freestandingButtons.Count == 0)
        {
            AddFreestandingButton(Language.Current.GetValue("OK"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
                delegate
                {
                    if (ConfirmClickedDelegate != null)
                        ConfirmClickedDelegate();
                    this.IsVisible = false;
                });
            includeMoreConstraintsButton = false;
        }
        // The total row width counts BUTTON_PADDING only between buttons, so two 200-wide buttons
        // give 200 + 10 + 200 = 410.
        float freeButtonTotalWidth = 0;
        foreach (ZenmevelButton button in this.freestandingButtons)
        {
            if (freeButtonTotalWidth > 0)
                freeButtonTotalWidth += BUTTON_PADDING;
            freeButtonTotalWidth += button.childBounds.width;
        }
        float freeButtonY = CONTENT_HEIGHT;
        // The row is centred like the title: with a 730-wide window and that 410 row, the first
        // button starts at (730 - 30 - 410) / 2 = 145 and the second at 145 + 200 + 10 = 355.
        float freeButtonX = (Bounds.width - CenteringOffsetX - freeButtonTotalWidth) / 2;
        foreach (ZenmevelButton button in this.freestandingButtons)
        {
            button.childBounds.x = freeButtonX;
            freeButtonX += button.childBounds.width + BUTTON_PADDING;
            button.childBounds.y = freeButtonY;
        }

        // View Board is added after the row loop, so the row layout never moves it; it is centred
        // on its own and placed at y 524, below the row at CONTENT_HEIGHT.
        if( includeMoreConstraintsButton )
        {
            //centered
            ZenmevelButton moreConstraintsButton = AddFreestandingButton(Language.Current.GetValue("ViewBoard"), GameDisplay.STYLE_FREESTANDING_SMALL_BUTTON, ColorMath.RoyalBlue,
                delegate
                {
                    if (ConfirmClickedDelegate != null)
                        ConfirmClickedDelegate();
                    this.IsVisible = false;
                });
            moreConstraintsButton.childBounds.x = (Bounds.width - CenteringOffsetX - moreConstraintsButton.childBounds.width) / 2;
            moreConstraintsButton.childBounds.y = 524; 
        }
        // Visibility is set last, once all content and buttons exist.
        this.IsVisible = true;
    }

    /// <summary>
    /// Measures Text wrapped to 40 pixels less than the area width, centres the label in that
    /// width, places it at nextY and moves nextY to its bottom plus BUTTON_PADDING; a 500-wide
    /// label in a 700 area sits at x 100.
    /// </summary>
    private ZenmevelLabel AddSizedLabelForScrollArea(string Text, FontType FType, int ScrollAreaWidth, ref float nextY)
    {
        ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer(Text, FType, ScrollAreaWidth - 40);
        ZenmevelLabel label = AddLabel(size.Width, size.Height, Text, FType);
        label.childBounds.x = (ScrollAreaWidth - label.childBounds.width) / 2;
        label.childBounds.y = nextY;
        nextY = label.childBounds.yMax + BUTTON_PADDING;
        return label;
    }
}

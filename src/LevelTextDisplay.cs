/*
 * Shows the current board's level text in a scrolling label inside a single yellow palette panel.
 * While the game runs it shows the during-play text, and after the game ends it shows the win or
 * loss text. SubclassPreRender sets the text, size and position on every render. The LastTime
 * flags compare this render with the previous one, so the label's scrolling resets when the board
 * appears or the game-over state changes.
 */
using UnityEngine;

public class LevelTextDisplay : AbstractZenmevelWindow
{

    private LevelTextDisplay()
    {
        IsPaletteStyleWindow = true;
        CountsAsMainMenuWindow = false;
        OverrideGUIStyle = MainCameraLogic.Instance.CurrentSkin.customStyles[GameDisplay.STYLE_PANEL_YELLOW];
    }
    public static LevelTextDisplay Instance = new LevelTextDisplay();

    protected override void SubclassInit()
    {
        SetBounds(new Rect(GAP, GAP, 50, 50));
        ToolbarText = string.Empty;
        ShouldRepositionAutomaticallyWithChangeInControlSize = false;

        // The label starts with the window's height and is resized on each render below.
        this.label = this.AddLabel(20, 0, string.Empty);
        this.label.UseScrolling = true;
        this.label.childBounds.height = this.Bounds.height;
    }

    public void Reset()
    {
        if (this.label != null) this.label.ResetScrolling();
    }

    protected override void SubclassPreShow()
    {
        this.label.ResetScrolling();
    }

    protected override void SubclassPreRender()
    {
        //existing exit condition.
        bool gameBoardExists = Game.Instance.CurrentGameBoard != null;
        // Clearing the flag makes a board that appears later count as a change, which resets
        // scrolling; the panel is not repositioned on this path.
        if (!gameBoardExists)
        {
            this.gameBoardExistedLastTime = false;
            return;
        }
        // inGameMode is fixed at true, so its change test only fires while wasInGameModeLastTime
        // still holds its initial false.
        bool inGameMode = true;
        bool GameOverByDesign = Game.Instance.GetIsOverallGameOver(false);

        if (gameBoardExists && inGameMode)
        {
            string state = string.Empty;
            // The first match wins: during-play text before the game ends, then win or loss text
            // once it is over. Anything else leaves the label empty.
            if (!GameOverByDesign && Game.Instance.CurrentGameBoard.DuringPlayText != string.Empty)
                state = Game.Instance.CurrentGameBoard.DuringPlayText;
            else if (GameOverByDesign && Game.Instance.CurrentGameBoard.IsVictory && Game.Instance.CurrentGameBoard.AfterWinText != string.Empty)
                state = Game.Instance.CurrentGameBoard.AfterWinText;
            else if (GameOverByDesign && !Game.Instance.CurrentGameBoard.IsVictory && Game.Instance.CurrentGameBoard.AfterLossText != string.Empty)
                state = Game.Instance.CurrentGameBoard.AfterLossText;
            else if (this.label.GetText() != string.Empty)
                state = string.Empty;
            this.label.SetText(state, FontType.BlackSmall);

            // The height is the 600 px height minus the board's display height and two GAPs,
            // clamped to at least 1, to at most the label's inner height, then to at least 50. For
            // example, a 400 px board with GAP 10 gives 180, which becomes 120 if the inner height
            // is 120; the minimum of 50 overrides that cap.
            int height = 600 - Game.Instance.CurrentGameBoard.EffectiveDisplayPixelHeight
                             - GAP - GAP;
            if (height <= 1)
                height = 1;
            if (height > this.label.innerRect.height)
                height = Mathf.RoundToInt(this.label.innerRect.height);
            if (height < 50)
                height = 50;
            this.label.SetBounds(new Rect(0, 0, 320, height));

            this.SetFromControls();

            // A change in board presence, mode or game-over state starts the text from the top.
            if (gameBoardExistedLastTime != gameBoardExists || wasInGameModeLastTime != inGameMode || gameWasOverLastTime != GameOverByDesign) this.label.ResetScrolling();
        }

        // The panel is repositioned on every render, so it follows changes to the display's
        // effective top-left corner.
        this.SetPosition(GameDisplay.Instance.EffectiveLeft + GAP, GameDisplay.Instance.EffectiveTop + GAP);

        gameBoardExistedLastTime = gameBoardExists;
        wasInGameModeLastTime = inGameMode;
        gameWasOverLastTime = GameOverByDesign;
    }

    private ZenmevelLabel label;
    private bool gameBoardExistedLastTime = false, wasInGameModeLastTime = false, gameWasOverLastTime = false;
}

/*
 * Draws the win and loss objective progress lines inside a Unity GUI scroll view on every render
 * of a single yellow palette panel. SubclassCustomRender picks the boards to describe,
 * DrawObjectiveProgressText writes the section headers and lines, and RenderGUIHUDTextLine draws
 * each line, moves the y cursor and records the widest line. The measured sizes go into the
 * LastMax fields, and the next render uses them for the scroll view's content rect, so the content
 * size trails the drawn text by one render.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelObjectiveDisplay : AbstractZenmevelWindow
{
    /// <summary>
    /// Inner values are the content size from the last render. Total values add two GAPs plus 20 to
    /// the inner size.
    /// </summary>
    public int LastMaxYInner;
    public int LastMaxXInner;
    public int LastMaxYTotal;
    public int LastMaxXTotal;
    public Vector2 ScrollPosition = new Vector2(0, 0);

    private LevelObjectiveDisplay()
    {
        IsPaletteStyleWindow = true;
        CountsAsMainMenuWindow = false;
        OverrideGUIStyle = MainCameraLogic.Instance.CurrentSkin.customStyles[GameDisplay.STYLE_PANEL_YELLOW];
    }
    public static LevelObjectiveDisplay Instance = new LevelObjectiveDisplay();

    protected override void SubclassInit()
    {
        SetBounds(new Rect(GAP, GAP, 200, 50));
        ToolbarText = string.Empty;
        ShouldRepositionAutomaticallyWithChangeInControlSize = false;
    }
    public void Reset()
    {
        ScrollPosition = new Vector2(0, 0);
    }

    protected override void SubclassCustomRender(UnityRenderer R)
    {
        // The content rect uses the sizes measured on the previous render, because this render's
        // lines are not measured until after the view begins.
        ScrollPosition = GUI.BeginScrollView(new Rect(GAP, GAP, Bounds.width, Bounds.height), ScrollPosition, new Rect(0, 0, LastMaxXInner, LastMaxYInner));

        int Y = 0;
        // The width is reset before drawing, so it can shrink when lines become narrower.
        this.LastMaxXInner = 0;

        if (Game.Instance.CurrentGameBoard != null)
        {
            // Puzzle-style games list every board in GameBoards with per-board progress; other
            // games show only the current board's progress.
            if(Game.Instance.CurrentGameBoard.GameStyles.Contains(GameStyle.Puzzle))
            {
                foreach (GameBoard board in Game.Instance.GameBoards)
                {
                    Y = DrawObjectiveProgressText(R, Y, board.SpecialWinObjective.GetProgressDescriptionForBoard(board), board.SpecialWinObjective.extraDisplayStrings, board.SpecialLossObjective.GetProgressDescriptionForBoard(board), board.SpecialLossObjective.extraDisplayStrings);
                }
            }
            else
            {
            Y = DrawObjectiveProgressText(R, Y, Game.Instance.CurrentGameBoard.SpecialWinObjective.ProgressDescription, Game.Instance.CurrentGameBoard.SpecialWinObjective.extraDisplayStrings,
                Game.Instance.CurrentGameBoard.SpecialLossObjective.ProgressDescription, Game.Instance.CurrentGameBoard.SpecialLossObjective.extraDisplayStrings);
            }
        }
        // Y still 0 means nothing was drawn, including the case with no board. In that case a win
        // header and a "no win objectives" line are drawn instead.
        if (Y == 0)
        {
            RenderGUIHUDTextLine(R, Language.Current.GetValue("SpecialWinObjectives_Ingame"), FontType.BlackSmall, ColorMath.LightGreen, Color.black, ref Y);
            RenderGUIHUDTextLine(R, Language.Current.GetValue("OBJ_NO_WIN_OBJECTIVES"), FontType.BlackSmall, ObjectiveProgressDescription.GetColorForExtraDescription(true, !Game.Instance.GetIsOverallGameOver(false)), Color.black, ref Y);
        }

        GUI.EndScrollView();

        this.LastMaxYInner = Y;
        // For example, an inner height of 100 with GAP 10 gives a total of 100 + 10 + 10 + 20 =
        // 140.
        this.LastMaxYTotal = this.LastMaxYInner + GAP + GAP + 20;
        this.LastMaxXTotal = this.LastMaxXInner + GAP + GAP + 20;
    }

    /// <summary>
    /// Returns the y cursor moved past everything drawn. A section is drawn only if it has progress
    /// or extra text. The loss section gets a 10 px gap only when a win section came before it.
    /// Line colors depend on the win or loss side and on whether the game is not yet over.
    /// </summary>
    private int DrawObjectiveProgressText(UnityRenderer R ,int itemY, List<ObjectiveProgressDescription> winConditionProgressText, List<String> winConditionExtraText, List<ObjectiveProgressDescription> lossConditionProgressText, List<String> lossConditionExtraText)
    {
        if (winConditionProgressText.Count > 0 || winConditionExtraText.Count > 0)
        {
            RenderGUIHUDTextLine(R, Language.Current.GetValue("SpecialWinObjectives_Ingame"), FontType.BlackSmall, ColorMath.LightGreen, Color.black, ref itemY);

            foreach (ObjectiveProgressDescription description in winConditionProgressText)
                RenderGUIHUDTextLine(R, description.Text, FontType.BlackSmall, ObjectiveProgressDescription.GetColorForProgressDescription(description, true, !Game.Instance.GetIsOverallGameOver(false)), Color.black, ref itemY);

            foreach (String description in winConditionExtraText)
                RenderGUIHUDTextLine(R, description, FontType.BlackSmall, ObjectiveProgressDescription.GetColorForExtraDescription(true, !Game.Instance.GetIsOverallGameOver(false)), Color.black, ref itemY);
        }

        if (lossConditionProgressText.Count > 0 || lossConditionExtraText.Count > 0)
        {
            if (winConditionProgressText.Count > 0 || winConditionExtraText.Count > 0)
                itemY += 10;

            RenderGUIHUDTextLine(R, Language.Current.GetValue("SpecialLossObjectives_Ingame"), FontType.BlackSmall, ColorMath.LightRed, Color.black, ref itemY);

            foreach (ObjectiveProgressDescription description in lossConditionProgressText)
                RenderGUIHUDTextLine(R, description.Text, FontType.BlackSmall, ObjectiveProgressDescription.GetColorForProgressDescription(description, false, !Game.Instance.GetIsOverallGameOver(false)), Color.black, ref itemY);

            foreach (String description in lossConditionExtraText)
                RenderGUIHUDTextLine(R, description, FontType.BlackSmall, ObjectiveProgressDescription.GetColorForExtraDescription(false, !Game.Instance.GetIsOverallGameOver(false)), Color.black, ref itemY);

        }
        return itemY;
    }

    /// <summary>
    /// Draws the text bordered at x 2, y + 2, inside a 1000 by 1000 box. Y then advances by the
    /// measured height, and LastMaxXInner keeps the widest width seen.
    /// </summary>
    private void RenderGUIHUDTextLine(UnityRenderer R, String Text, FontType Type, Color C1, Color C2, ref int Y)
    {
        ZenmevelSize size = R.MeasureGUIText(Text, Type, 2);
        R.DrawGUITextBorderedOffset(Text, 2, Y + 2, 1000, 1000, C1, C2, Type, Type != FontType.BlackNormal, 2);
        Y += size.Height;
        if (size.Width > this.LastMaxXInner)
            this.LastMaxXInner = size.Width;
    }
}

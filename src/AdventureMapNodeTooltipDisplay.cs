/*
 * Shows a tooltip-style window that describes one adventure map level: its title, time and move
 * limits, game styles, win and loss objectives, and in-play text. SubclassInit builds a fixed
 * stack of labels once and records them in firstColumnLabels in display order. Show fills and
 * reveals only the labels the level has data for, then stacks the visible ones top to bottom and
 * sizes and positions the window around them. Show does nothing while the window is already
 * visible, so Hide must run before another level can be shown.
 */
using System.Collections.Generic;

public class AdventureMapNodeTooltipDisplay : AbstractZenmevelWindow {
    /// <summary>
    /// The constructor is private, so this field holds the only instance.
    /// </summary>
    public static AdventureMapNodeTooltipDisplay Instance = new AdventureMapNodeTooltipDisplay();

    public GameBoard CurrentLevel;

    private ZenmevelLabel cutsceneStatusLabel, completedStatusLabel, highScoreLabel, timeLimitLabel, moveLimitLabel, difficultyLabel, gameStylesHeaderLabel, gameStylesContentLabel, winObjectivesHeaderLabel, winObjectivesContentLabel, lossObjectivesHeaderLabel, lossObjectivesContentLabel, levelTextHeaderLabel, levelTextContentLabel;
    /// <summary>
    /// The order of additions here is the top-to-bottom layout order used by Show. A label not
    /// added here is never hidden, positioned or measured.
    /// </summary>
    private List<ZenmevelLabel> firstColumnLabels = new List<ZenmevelLabel> ();

    private AdventureMapNodeTooltipDisplay () {
        IsPaletteStyleWindow = true;
        IsTooltipStyleWindow = true;
        IsAlwaysOnTop = true;
        CanBeAutoClosed = true;
        // The style is read from the current skin when Instance is created, so
        // MainCameraLogic.Instance and its skin must exist by then.
        OverrideGUIStyle = MainCameraLogic.Instance.CurrentSkin.customStyles[GameDisplay.STYLE_PANEL_YELLOW];
    }

    protected override void SubclassInit () {
        SetSize ( 400, 400 );

        // Every label starts at 200 by 26 with empty text. Show autosizes the visible ones to
        // their text before laying them out.
        cutsceneStatusLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(cutsceneStatusLabel);
        completedStatusLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(completedStatusLabel);
        highScoreLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(highScoreLabel);
        timeLimitLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(timeLimitLabel);
        moveLimitLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(moveLimitLabel);
        difficultyLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(difficultyLabel);
        // Header labels get their text here, with a leading newline so each section starts after a
        // blank line. Show never changes their text.
        gameStylesHeaderLabel = AddLabel ( 200, 26, System.Environment.NewLine + Language.Current.GetValue("AdventureMapNodeTooltip_GameStyles"), FontType.BlackSmall );
        firstColumnLabels.Add(gameStylesHeaderLabel);
        gameStylesContentLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(gameStylesContentLabel);
        winObjectivesHeaderLabel = AddLabel ( 200, 26, System.Environment.NewLine + Language.Current.GetValue("AdventureMapNodeTooltip_WinObjectives"), FontType.BlackSmall );
        firstColumnLabels.Add(winObjectivesHeaderLabel);
        winObjectivesContentLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(winObjectivesContentLabel);
        lossObjectivesHeaderLabel = AddLabel ( 200, 26, System.Environment.NewLine + Language.Current.GetValue("AdventureMapNodeTooltip_LossObjectives"), FontType.BlackSmall );
        firstColumnLabels.Add(lossObjectivesHeaderLabel);
        lossObjectivesContentLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(lossObjectivesContentLabel);
        levelTextHeaderLabel = AddLabel ( 200, 26, System.Environment.NewLine + Language.Current.GetValue("AdventureMapNodeTooltip_LevelText"), FontType.BlackSmall );
        firstColumnLabels.Add(levelTextHeaderLabel);
        levelTextContentLabel = AddLabel ( 200, 26, string.Empty );
        firstColumnLabels.Add(levelTextContentLabel);
    }

    protected override void SubclassPreShow () {}

    public void Show ( GameBoard Level, int XCoordinate, int YCoordinate )  {
        if ( IsVisible == false ) {
            // Initialisation runs through PreShow only on the first Show. Later calls reuse the
            // labels built in SubclassInit.
            if ( HasInitialized == false ) {
                PreShow ();
            }

            CurrentLevel = Level;
            ToolbarText = CurrentLevel.DisplayName;
            // Falls back to the level's file name when the display name is null or empty.
            if ( ToolbarText == null || ToolbarText == string.Empty ) ToolbarText = CurrentLevel.FileName;

            // Hiding every label first clears what the previous level showed. Only sections with
            // data are turned back on below.
            foreach ( ZenmevelLabel label in firstColumnLabels ) {
                label.IsVisible = false;
            }

            // A limit of zero or less leaves its line hidden. For a TimeLimit of 90, the text is
            // the localized prefix, then "90", a space and the localized seconds word.
            if ( CurrentLevel.TimeLimit > 0 ) {
                timeLimitLabel.IsVisible = true;
                timeLimitLabel.SetText( Language.Current.GetValue ( "AdventureMapNodeTooltip_TimeLimit" ) + CurrentLevel.TimeLimit + " " + Language.Current.GetValue ( "TimeSeconds" ), FontType.LightNormal );
            }
            if ( CurrentLevel.MoveLimit > 0 ) {
                moveLimitLabel.IsVisible = true;
                moveLimitLabel.SetText ( Language.Current.GetValue ( "AdventureMapNodeTooltip_MoveLimit" ) + CurrentLevel.MoveLimit, FontType.LightNormal );
            }
            if ( CurrentLevel.GameStyles.Count > 0 ) {
                gameStylesHeaderLabel.IsVisible = true;
                GameStyleData d;
                string gameStylesDisplay = string.Empty;
                foreach ( GameStyle s in CurrentLevel.GameStyles ) {
                    d = GameStyleData.Dictionary[s];
                    // Each style name is followed by a newline, so two styles give two lines plus
                    // a trailing newline.
                    gameStylesDisplay += d.Name + System.Environment.NewLine;
                }
                gameStylesContentLabel.IsVisible = true;
                gameStylesContentLabel.SetText ( gameStylesDisplay, FontType.LightNormal );
            }
            if ( CurrentLevel.SpecialWinObjective.HasObjectives ) {
                winObjectivesHeaderLabel.IsVisible = true;
                winObjectivesContentLabel.IsVisible = true;
                winObjectivesContentLabel.SetText ( CurrentLevel.SpecialWinObjective.ObjectiveDescription, FontType.LightNormal );
            }
            if ( CurrentLevel.SpecialLossObjective.HasObjectives ) {
                lossObjectivesHeaderLabel.IsVisible = true;
                lossObjectivesContentLabel.IsVisible = true;
                lossObjectivesContentLabel.SetText ( CurrentLevel.SpecialLossObjective.ObjectiveDescription, FontType.LightNormal );
            }
            if ( CurrentLevel.DuringPlayText != null && CurrentLevel.DuringPlayText != string.Empty ) {
                levelTextHeaderLabel.IsVisible = true;
                levelTextContentLabel.IsVisible = true;
                levelTextContentLabel.SetText ( CurrentLevel.DuringPlayText, FontType.LightNormal );
                // Caps the free text at 350 pixels wide when the layout loop below calls
                // AutosizeToText.
                levelTextContentLabel.MaximumWidthForAutosizeToText = 350;
            }

            // Layout starts 8 pixels down. The width starts at the toolbar width, so the title
            // always fits even when every label is narrower.
            float yPos = 8f;
            float width = ToolbarWidth;

            foreach ( ZenmevelLabel label in firstColumnLabels ) {
                if ( label.IsVisible ) {
                    label.AutosizeToText ();
                    label.childBounds.y = yPos;
                    // For example, a label 20 high placed at 8 ends at 28, so the next visible
                    // label starts at 30.
                    yPos = label.childBounds.yMax + 2f; // Add two px of padding for each one
                    if ( width < label.childBounds.width ) width = label.childBounds.width;
                }
            }

            // The height is the bottom of the last visible label plus the toolbar height and 10.
            // The width below is the widest label or the toolbar, plus 10.
            SetHeight ( (int)yPos + ToolbarHeight + 10 ); // Extra 10 padding for the nice aesthetic look
            SetWidth ( (int)width + 10 );
            // Aims the window 6 pixels left of and 30 below the given point. It is then moved as
            // needed to stay within a rectangle built from the display's effective size inset by
            // 20.
            SetPositionSuchThatWillRemainFullyWithinRectangle ( XCoordinate - 6, YCoordinate + 30, ZenmevelRectangle.Create ( 20, 20, GameDisplay.Instance.EffectiveWidth - 20, GameDisplay.Instance.EffectiveHeight - 20 ) );
            IsVisible = true;
        }
    }

    public void Hide () {
        // Resetting visibility lets the next Show call run its body again.
        CurrentLevel = null;
        IsVisible = false;
    }
}

using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An objective where the player must achieve an arbitrary score.
/// </summary>
public class ScoreObjective : LevelObjective
{
    int requiredScore;
    private bool allowLessThan;
    private bool allowEqualTo;
    private bool allowGreaterThan;
    /// <summary>
    /// One list reused by every call to ProgressDescription and GetProgressDescriptionForBoard.
    /// Callers get this same instance back, so a later call overwrites what an earlier caller
    /// holds.
    /// </summary>
    private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

    /// <summary>
    /// Create a new score objective.
    /// </summary>
    /// <param name="requiredScore">The required score of this objective.</param>
    /// <param name="AllowLessThan">Whether the objective requires the score go below requiredScore.</param>
    /// <param name="AllowEqualTo">Whether the objective requires the score go equal to requiredScore.</param>
    /// <param name="AllowGreaterThan">Whether the objective requires the score go above requiredScore.</param>
    public ScoreObjective(int requiredScore, bool AllowLessThan, bool AllowEqualTo, bool AllowGreaterThan)
        : base(LevelObjectiveType.SCORE)
    {
        this.requiredScore = requiredScore;
        this.allowLessThan = AllowLessThan;
        this.allowEqualTo = AllowEqualTo;
        this.allowGreaterThan = AllowGreaterThan;
    }

    /// <summary>
    /// The amount of score the player must achieve.
    /// </summary>
    public int RequiredScore 
    { 
        // With no boards (the preview pane), this sums the first player's share and, if enabled,
        // the second player's. A puzzle board gets the bare score. Otherwise it sums one share per
        // board. A share is requiredScore divided by a positive handicap multiplier, or multiplied
        // by it when InvertHandicapMultiplier is set. For example, 1000 with multiplier 2 gives
        // 500, or 2000 when inverted.
        get 
        { 
            //Multiply the required score by the number of boards being played, unless this is a puzzle map.
            // If GameBoard.Count <= 0 then we can assume this is the preview pane.
            if(Game.Instance.GameBoards.Count == 0)
            {
                //Find first player.
                int returnValue = 0;
                // A missing first player or a multiplier that is not above zero counts the score
                // once, unscaled.
                if(Game.Instance.GameSettings.PlayerPreferencesList.Count > 0 && Game.Instance.GameSettings.PlayerPreferencesList[0].HandicapPositiveMultiplier > Mat.Zero)
                {
                    if(InvertHandicapMultiplier)
                        returnValue += (requiredScore * Game.Instance.GameSettings.PlayerPreferencesList[0].HandicapPositiveMultiplier).IntValue;
                    else
                        returnValue += (requiredScore / Game.Instance.GameSettings.PlayerPreferencesList[0].HandicapPositiveMultiplier).IntValue;
                }
                else
                    returnValue += requiredScore;
               //Find second player
                if(Game.Instance.GameSettings.PlayerPreferencesList.Count > 1 && Game.Instance.GameSettings.PlayerPreferencesList[1].IsEnabled)
                {
                    // The second player adds a share only when present and enabled, so one active
                    // player gives a single share.
                    if (Game.Instance.GameSettings.PlayerPreferencesList[1].HandicapPositiveMultiplier > Mat.Zero)
                    {
                        if (InvertHandicapMultiplier)
                            returnValue += (requiredScore * Game.Instance.GameSettings.PlayerPreferencesList[1].HandicapPositiveMultiplier).IntValue;
                        else
                            returnValue += (requiredScore / Game.Instance.GameSettings.PlayerPreferencesList[1].HandicapPositiveMultiplier).IntValue;
                    }
                    else
                        returnValue += requiredScore;
                }
                return returnValue;
            }
            else if(Game.Instance.GameBoards.Count > 0 && Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
                return requiredScore;
            // Example: requiredScore 1000, not inverted, boards with multipliers 2 and 0 give 500
            // + 1000 = 1500.
            int totalRequiredScore = 0;
            foreach (GameBoard Board in Game.Instance.GameBoards)
            {
                if (Board.HandicapPositiveMultiplier > Mat.Zero)
                {
                    if (InvertHandicapMultiplier)
                        totalRequiredScore += (requiredScore * Board.HandicapPositiveMultiplier).IntValue;
                    else
                        totalRequiredScore += (requiredScore / Board.HandicapPositiveMultiplier).IntValue;
                }
                else
                    totalRequiredScore += requiredScore;
            }
            return totalRequiredScore;
        }
    }

    /// <summary>
    /// Whether the required score must be less than the current score.
    /// </summary>
    public bool AllowLessThan
    {
        get { return allowLessThan; }
    }

    /// <summary>
    /// Whether the required score must be equal to the current score.
    /// </summary>
    public bool AllowEqualTo
    {
        get { return allowEqualTo; }
    }

    /// <summary>
    /// Whether the required score must be greater than the current score.
    /// </summary>
    public bool AllowGreaterThan
    {
        get { return allowGreaterThan; }
    }

    #region Objective Condition And Description

    /// <summary>
    /// Helper method for getting the summed score over all game boards.
    /// </summary>
    /// <returns>The total score of all boards.</returns>
    private long GetTotalScore()
    {
        // Zero when there are no boards.
        long totalScore = 0;
        foreach (GameBoard Board in Game.Instance.GameBoards)
            totalScore += Board.BoardScore;
        return totalScore;
    }

    public override bool IsFulfilled
    {
        get
        {
            // The combined score of all boards is compared with the combined requirement from
            // RequiredScore, not with any one board's share.
            return GetOperatorResult(GetTotalScore(), RequiredScore, AllowLessThan, AllowEqualTo, AllowGreaterThan);
        }
    }

    public override bool GetIsFulfilledForBoard(GameBoard Board)
    {
        //The board's own share of the required score: unmultiplied in a puzzle, else by its handicap as in RequiredScore.
        int boardRequiredScore = requiredScore;
        if (Board.HandicapPositiveMultiplier > Mat.Zero && !Board.GameStyles.Contains(GameStyle.Puzzle))
            boardRequiredScore = (InvertHandicapMultiplier ? requiredScore * Board.HandicapPositiveMultiplier : requiredScore / Board.HandicapPositiveMultiplier).IntValue;
        return GetOperatorResult(Board.BoardScore, boardRequiredScore, AllowLessThan, AllowEqualTo, AllowGreaterThan);
    }

    public override string ObjectiveDescription
    {
        get
        {
            // RequiredScore is recomputed from game state on each read here. The singular word is
            // used only when it is exactly 1.
            return Language.Current.GetValue("LevelObjective_Score") + " " + GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan) + " " + RequiredScore + " " + ((RequiredScore == 1) ? Language.Current.GetValue("LevelObjective_Point") : Language.Current.GetValue("LevelObjective_Points"));
        }
    }

    public override List<ObjectiveProgressDescription> ProgressDescription
    {
        get
        {
            // The single entry is created on first use and then updated in place.
            if (tempResult.Count == 0)
                tempResult.Add(new ObjectiveProgressDescription());
            tempResult[0].Text = ObjectiveDescription;
            tempResult[0].IsComplete = IsFulfilled;
            return tempResult;
        }
    }

    public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
    {
        // This writes into the shared list, so the per-board IsComplete stays until
        // ProgressDescription is read again.
        List<ObjectiveProgressDescription> result = ProgressDescription;
        result[0].IsComplete = GetIsFulfilledForBoard(Board);
        return result;
    }
    #endregion

    #region Serialization and Deserialization
    /// <summary>
    /// Serializes the current state of this objective to the given string builder.
    /// </summary>
    /// <param name="builder">The string builder instance to serialize to.</param>
    public override void SerializeToStringBuilder(StringBuilder builder)
    {
        // Token order is type;score;less;equal;greater. DeserializeFromString reads the score from
        // index 1 and the flags from 2 to 4, so both must change together.
        builder.Append((int)ObjectiveType);
        builder.Append(";").Append(requiredScore);
        builder.Append(";").Append(Configuration.WriteBool(allowLessThan));
        builder.Append(";").Append(Configuration.WriteBool(allowEqualTo));
        builder.Append(";").Append(Configuration.WriteBool(allowGreaterThan));
    }

    /// <summary>
    /// Creates a ScoreObjective from the given string tokens.
    /// </summary>
    /// <param name="dataTokens"></param>
    public static ScoreObjective DeserializeFromString(string[] dataTokens)
    {
        bool allowLessThan = false;
        bool allowEqualTo = true;
        bool allowGreaterThan = true;
        // With five tokens or fewer, the flags default to "equal or greater". Index 1 must hold an
        // integer, or Convert.ToInt32 throws.
        if (dataTokens.Length > 4)
        {
            allowLessThan = Configuration.ReadBool(dataTokens[2]);
            allowEqualTo = Configuration.ReadBool(dataTokens[3]);
            allowGreaterThan = Configuration.ReadBool(dataTokens[4]);
        }
        return new ScoreObjective(Convert.ToInt32(dataTokens[1]), allowLessThan, allowEqualTo, allowGreaterThan);
    }

    #endregion
}

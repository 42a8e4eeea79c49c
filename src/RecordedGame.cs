/*
 * Summary of one finished game: score, styles, limits, time, move and block totals, and the
 * level's identity. The parameterless constructor gives an empty record stamped with the current
 * time. The other builds a record from a set of boards: it sums score, moves and cleared blocks
 * over all boards, and takes the styles, result, limits and level names from the first board.
 */
using System;
using System.Collections.Generic;

public class RecordedGame
{
    public string PlayerDescription = "";
    public long Score;
    public readonly List<GameStyle> GameStyles = new List<GameStyle>();
    public DateTime Timestamp;
    public bool Won = true;

    public int TimeLimit;
    public int MoveLimit;

    public int NumberOfPlayers = 1;
    public int ActualNumberOfSecondsPlayed;
    public int ActualNumberOfMovesUsed;
    public int ActualNumberOfBlocksCleared;
    public string LevelFileName;
    public string LevelSetName;

    public PlayerRelationship PlayerRelationship = PlayerRelationship.Normal;

    public RecordedGame()
    {
        Score = 0;
        Timestamp = DateTime.Now;
    }

    public RecordedGame(List<GameBoard> GameBoardSet)
    {
        // With more than one local player, the description becomes the names joined by ", ", e.g.
        // "Ann, Bo". Otherwise it stays empty.
        if (Game.Instance.NumberLocalPlayers > 1)
        {
            PlayerDescription = "";

            bool firstPlayer = true;
            foreach (PlayerPreferences prefs in Game.Instance.GameSettings.PlayerPreferencesList)
            {
                if (firstPlayer)
                    firstPlayer = false;
                else
                    PlayerDescription += ", ";

                PlayerDescription += prefs.PlayerName;
            }
        }

        Timestamp = DateTime.Now;

        Score = 0;
        if (GameBoardSet.Count > 0)
        {
            int totalGameSeconds = 0;
            int totalNumberOfMoves = 0;
            int totalNumberOfBlocksCleared = 0;

            for (int i = 0; i < GameBoardSet.Count; i++)
            {
                GameBoard board = GameBoardSet[i];

                this.Score += board.BoardScore;

                // The first board's difficulty is always added. After that, any board whose
                // difficulty differs from the first is appended, repeats included: difficulties 2,
                // 3, 3 give [2, 3, 3].
                if (i == 0 ||
                    ActionDifficulties[0] != board.ActionDifficulty)
                    ActionDifficulties.Add(board.ActionDifficulty);

                totalGameSeconds += board.GameSecond;
                totalNumberOfMoves += board.NumberOfMoves;
                totalNumberOfBlocksCleared += board.TotalBlocksCleared;
            }

            foreach (GameStyle style in GameBoardSet[0].GameStyles)
                GameStyles.Add(style);

            // The game counts as won only if the first board is over and victorious. With an empty
            // board set, the default of true stays.
            Won = GameBoardSet[0].IsGameOver && GameBoardSet[0].IsVictory;

            NumberOfPlayers = GameBoardSet.Count;

            this.PlayerRelationship = GameBoardSet[0].PlayerRelationship;

            TimeLimit = GameBoardSet[0].TimeLimit;
            // MoveLimit is copied only when positive, so it otherwise stays 0.
            if (GameBoardSet[0].MoveLimit > 0)
                MoveLimit = GameBoardSet[0].MoveLimit;

            // Seconds are averaged with integer division, e.g. 10 and 15 give 12. Moves and blocks
            // are totals over all boards.
            ActualNumberOfSecondsPlayed = totalGameSeconds / GameBoardSet.Count;
            ActualNumberOfMovesUsed = totalNumberOfMoves;
            ActualNumberOfBlocksCleared = totalNumberOfBlocksCleared;

            LevelFileName = GameBoardSet[0].FileName;
            LevelSetName = GameBoardSet[0].LevelFolderName;
        }
    }



    /// <summary>
    /// The field initializer runs before either constructor body, so the list already exists when
    /// the board loop adds to it.
    /// </summary>
    public List<int> ActionDifficulties = new List<int>();
}

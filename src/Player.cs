/*
 * Holds one player's identity, connection and handicap state; Reset clears either all of it or
 * only the desync flag.
 */
using System;

/// <summary>
/// A class defining a player and relevant, but limited functionality for a player.
/// </summary>
public class Player
{
    #region Member Variables and Accessors
    public string Name = String.Empty;
    /// <summary>
    /// With Name "P1" and HandicapPercent 10 this gives "P1 (10%)", then a space and Language.Trial
    /// for a trial player; a zero handicap adds nothing.
    /// </summary>
    public string NameForDisplay {get {return Name + (HandicapPercent != 0 ? " (" + HandicapPercent + "%)" : String.Empty) + (IsTrialPlayer ? " " + Language.Trial : String.Empty);}}
    public int OutstandingMessages;
    public int Number;
    public bool IsConnected;
    public bool IsTrialPlayer;
    public bool HasDesync;
    public bool HasLoadedBoard;
    public int HandicapPercent;
    #endregion

    #region Public Methods
    public Player(int Number)
    {
        this.Number = Number;
    }
    public void Reset(PlayerResetType ResetType)
    {
        if(ResetType == PlayerResetType.Full)
        {
            OutstandingMessages = 0;
            IsConnected = false;
            IsTrialPlayer = false;
            Name = String.Empty;
            HandicapPercent = 0;
        }
        // Cleared on every reset type; a non-full reset keeps name, connection and handicap.
        HasDesync = false;
    }
    #endregion
}

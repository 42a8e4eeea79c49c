/*
 * Singleton that hands a game command to the board it targets. It also advances each board's two
 * random generators at the end of a cycle and resets the board's sync counter.
 */
using System;
using UnityEngine;



public class NetworkHandling
{
    public NetworkHandling()
    {

    }
    public static NetworkHandling Instance = new NetworkHandling();

    public void SendGameCommandToBoardHost(GameCommand Command)
    {
        // A command whose BoardIndex is at or past the board count is dropped without an error.
        if (Command.BoardIndex >= Game.Instance.GameBoards.Count)
        {
            return;
        }

        GameBoard HostBoard = Game.Instance.GameBoards[Command.BoardIndex];

        HostBoard.EnqueueGameCommand(Command);
    }




    public void SendCycleEnding(GameBoard Board)
    {
        // Each generator is stepped once and its value discarded.
        Board.Random.Next();
        Board.RandomForGeneratingBlocks.Next();

        Board.GameCyclesSinceSync = 0;
    }
}

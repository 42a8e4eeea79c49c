using System;
using System.Collections.Generic;
using Xunit;
using GamePlayer = UnityPlayer.Player;

/// <summary>
/// Drives the one running game through the player, as the command scripts do
/// </summary>
public static class Driver
{
    private static bool pastTitle;

    public static GamePlayer Player
    {
        get
        {
            GamePlayer player = GamePlayer.Running;
            if (!pastTitle)
            {
                pastTitle = true;
                player.Frames(60);
                player.Key("Space");
                player.Frames(10);
            }
            return player;
        }
    }

    public static string Screen()
    {
        return string.Join("\n", Player.Screen());
    }

    /// <summary>
    /// Clicks the middle of the first button, toggle or field whose text contains this
    /// </summary>
    public static void Click(string Text)
    {
        foreach (string line in Player.Screen())
        {
            string[] parts = line.Split(' ', 4);
            if (parts.Length < 4 || parts[0] == "label" || parts[0] == "window" || !parts[3].Contains(Text))
                continue;
            string[] xy = parts[1].Split(',');
            string[] size = parts[2].Split('x');
            Player.Click(int.Parse(xy[0]) + int.Parse(size[0]) / 2, int.Parse(xy[1]) + int.Parse(size[1]) / 2);
            Player.Frames(2);
            return;
        }
        throw new Exception("No control reads '" + Text + "' on the screen:\n" + Screen());
    }
}

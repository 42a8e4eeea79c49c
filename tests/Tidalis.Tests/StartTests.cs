/*
 * Runs the player program as its own dotnet process and feeds it a command file on standard input.
 * It then checks that every main menu button appears in the output text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheProgramStartsAtTheMainMenu()
    {
        // the player program, started as the README starts it, with the README's example commands
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.WorkingDirectory = AppContext.BaseDirectory;
        using (Process player = Process.Start(start))
        {
            player.StandardInput.Write(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "main-menu.txt")));
            // Closing input ends the commands, so the program can finish and ReadToEnd can return.
            player.StandardInput.Close();
            string screen = player.StandardOutput.ReadToEnd();
            player.WaitForExit();

            List<string> lines = new List<string>(screen.Split('\n'));
            foreach (string button in new[] { "Quick Game", "Levels", "Tutorials", "Settings", "1 Player", "I want more", "Quit" })
                Assert.Contains(lines, line => line.StartsWith("button ") && line.EndsWith(" " + button));
            Assert.DoesNotContain("MISSING", screen);
        }
    }
}

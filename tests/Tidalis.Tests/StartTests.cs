using Xunit;

public class StartTests
{
    [Fact]
    public void TheProgramStartsAtTheMainMenu()
    {
        string screen = Driver.Screen();

        foreach (string button in new[] { "Quick Game", "Levels", "Tutorials", "Settings", "1 Player", "I want more" })
            Assert.Contains(button, screen);
        Assert.DoesNotContain("MISSING", screen);
        Assert.True(MainMenu.Instance.IsVisible);
    }
}

/*
 * Checks how level sets list their levels. The assembly attribute below also stops xUnit from
 * running test classes in parallel, so every test in the assembly drives the one shared game in
 * turn.
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelSetTests
{
    [Fact]
    public void LevelSetsListTheirLevelsByDisplayNameInNumericOrder()
    {
        // Reloading the set list and every set's levels first undoes whatever other tests loaded.
        GameLevelSet.ResetLevelSetList();
        foreach (GameLevelSet set in GameLevelSet.LevelSetListFull)
            set.ResetLevels();

        // Display names sort by their numbers, so 2 comes before 10 and 10 before 25, rather than
        // sorting as text.
        Assert.Equal(new List<string> { "Brainteaser 2", "Brainteaser 10", "Brainteaser 25" }, GameLevelSet.DemoPuzzles.levelDisplayNamesForDisplay);
        Assert.Equal(new List<string> { "Beat the Clock", "Drop Zone", "Quiet Garden" }, GameLevelSet.Sampler.levelDisplayNamesForDisplay);
        Assert.Equal("Sampler 1", GameLevelSet.Sampler.levelDisplayNamesToFilenameMapping["Quiet Garden"]);
        Assert.True(GameLevelSet.TutorialsBasic.IsTutorial);
        Assert.Equal(6, GameLevelSet.LevelSetListFull.Count);
        foreach (GameLevelSet set in GameLevelSet.LevelSetListFull)
            Assert.True(set.levelFileNamesAll.Count >= 2);
    }
}

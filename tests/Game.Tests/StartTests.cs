/*
 * Checks the two opening paths: a first start loads the level tables, shows the game panel with
 * level 1 Ready and reaches Start once run, while a save past the newbie level opens the level
 * list with no level chosen.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartLoadsTheTablesShowsGamePanelAndTurnsInTheSavedLevel()
    {
        GameControl control = GameScene.Start();
        Assert.NotEmpty(Levels.Normals);
        Assert.True(GameScene.Showing<GamePanel>());
        Assert.Equal(1, control.theLevel.Id);
        Assert.Equal(GameState.Ready, control.GameState);
        GameScene.UntilStart(control);
        Assert.Equal(GameState.Start, control.GameState);
    }

    [Fact]
    public void AStartAfterTheNewbieLevelOpensTheLevelList()
    {
        GameControl control = GameScene.Start(GameScene.NewbieDone);
        Assert.Null(control.theLevel);
        Assert.True(GameScene.Showing<MainLevelPanel>());
    }
}

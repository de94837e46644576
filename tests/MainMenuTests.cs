using UnityEngine;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void PlayOpensTheLobbyAndADoorLoadsItsLevel()
    {
        Play.Start(0);
        Assert.True(Play.Tap("Play"));
        Play.Wait(1);
        Assert.Null(Play.Find("StartMenu"));
        Assert.True(Play.Tap("Door1"));
        Play.Wait(5);
        Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SceneStartsOnTheMainMenuAndApplyStartsANewGame()
    {
        var play = new Play();

        Assert.NotEmpty(GameManager.LocalizeText);
        Assert.Equal(15, GameManager.IngameAchievementsText.Count);
        Assert.Equal(0, SaveLoadScript.Nodes.GameAchievementsLevel[1]);
        Assert.Same(play.Canvas, GameManager.CanvasGame);
        Assert.True(play.Canvas.GetMainMenuPanel().activeInHierarchy);
        Assert.Contains("\"New Game\"", Engine.Dump().Replace("Новая игра", "New Game"));

        play.NewGame();

        Assert.False(play.Canvas.GetMainMenuPanel().activeSelf);
        Assert.True(play.Canvas.GetGamePanel().activeSelf);
        var top = play.Canvas.GetInterfacePanel();
        Assert.Equal("1", Play.Text(top, "DayNumText"));
        Assert.Equal("10/10", Play.Text(top, "BeeCount"));
        Assert.Equal("50", Play.Text(top, "EnergogelCount"));
        Assert.Equal("300", Play.Text(top, "PartsCount"));
        Assert.Equal(0, Debug.ErrorCount);
    }
}

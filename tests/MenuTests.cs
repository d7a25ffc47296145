using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void CompletingALevelUnlocksTheNextInTheLastChapter()
    {
        PlayerPrefs.SetInt("NotFirstRun", 1);
        PlayerPrefs.SetInt("CH00LVL01", 1);
        PlayerPrefs.SetInt("SplashDisplayed", 1);
        Load("Menu");

        Assert.Equal(3, PlayerPrefs.GetInt("CH00LVL02"));
        var buttons = Object.FindObjectsOfType<LevelButton>();
        Assert.Equal("Double Haul", buttons[1].Text.text);
        Assert.True(buttons[1].Button.interactable);
    }
}

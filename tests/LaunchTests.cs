using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void PostProcessingFollowsTheSavedSetting()
    {
        Load("Menu");
        var manager = One<PostProcessingManager>();
        Assert.False(manager.GetComponent<PostProcessLayer>().enabled);

        manager.TogglePP(true);
        Assert.True(manager.GetComponent<PostProcessLayer>().enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("PP"));

        Load("Menu");
        Assert.True(One<PostProcessingManager>().GetComponent<PostProcessLayer>().enabled);
    }
}

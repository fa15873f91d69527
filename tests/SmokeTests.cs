using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void GuestSignInShowsTheMainPanel()
    {
        NGUIMainMenu menu = StartMenu();
        Assert.True(menu.mainPanel.gameObject.activeInHierarchy);
        Assert.StartsWith("Shooter", menu.upBarPlayerNameLabel.text);
        Assert.Equal("Lvl. 1", menu.upBarPlayerLevelLabel.text);
    }
}

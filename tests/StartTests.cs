using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : Fresh
{
    [Fact]
    public void LogoWithLoadingBarThenStartPageThenLoginForm()
    {
        StartGame();
        Assert.NotNull(Drawn("copyrightText"));
        EngineLoop.Run(1);
        // After one second the loading bar's foreground has reached its full 600-unit width.
        Assert.Equal(600, Drawn("loadingProgressFg").rect.width);
        Assert.NotNull(Inventory.mainInstance);
        EngineLoop.Run(6);
        Tap("btnStart");
        Assert.NotNull(Drawn("btnRegisterNickname"));
        Assert.Null(Drawn("btnLogin"));
        GUIDraw field = GUI.lastFrame.First(d => d.kind == "textfield");
        // The tap lands one unit inside the field's top-left corner, and a frame passes before
        // typing starts.
        GUI.Tap(field.rect.x + 1, field.rect.y + 1);
        EngineLoop.Frame();
        GUI.Type("Ab!c1");
        EngineLoop.Run(0.1f);
        // Of the typed "Ab!c1", the '!' is dropped and the four letters and digits are kept.
        Assert.Equal("Abc1", GUI.lastFrame.First(d => d.kind == "textfield").text);
    }

    [Fact]
    public void CopyRightModeHidesTheCopyright()
    {
        GameConfig.CopyRightMode = true;
        StartGame();
        Assert.Null(Drawn("copyrightText"));
        Assert.NotNull(Drawn("loadingProgressFg"));
    }

    [Fact]
    public void WithoutLogoTheBlackScreenShowsAndTheStartPageFollowsAtOnce()
    {
        GameConfig.EnableLogoDisplay = false;
        StartGame();
        Assert.NotNull(Drawn("black"));
        EngineLoop.Run(0.5f);
        Assert.NotNull(Drawn("btnStart"));
        Assert.Null(Drawn("black"));
    }
}

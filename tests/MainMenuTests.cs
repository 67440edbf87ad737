using StandIn;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void ADemoWithNoSaveShowsThePreviewThenTheMenu()
    {
        TestGame.MainMenu();
        int exceptions = Host.Exceptions;

        Assert.Contains("Early Access", TestGame.Show("Canvas/MenuHUD/PreviewMessage"));
        Assert.Contains("MenuPanel (inactive)", TestGame.Show("Canvas/MenuHUD"));

        Script.Execute("click Canvas/MenuHUD/PreviewMessage/Continue");
        Host.Frames(2);

        var menu = TestGame.Show("Canvas/MenuHUD/MenuPanel");
        Assert.Contains("DEMO\\nVersion: 0.1.0", menu);
        Assert.Contains("New Game", menu);
        Assert.Contains("Continue (inactive)", menu);
        Assert.Equal(exceptions, Host.Exceptions);
    }
}

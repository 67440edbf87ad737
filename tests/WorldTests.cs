using Common;
using StandIn;
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Fact]
    public void ANewGameReachesBaseAtTheStartWithQuest1Accepted()
    {
        TestGame.NewGame();

        Assert.Equal(new Vector3(0, 1, 0), Player.instance.transform.position);
        Assert.Contains(QuestId.Quest1, PlayerData.instance.ActiveQuestIds);
        Assert.Contains("Nature Island", TestGame.Show("Canvas/HUD/NavigationManager"));
    }

    [Fact]
    public void WalkingForwardMovesThePlayer()
    {
        TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(10, 1, 10)));
        Assert.Equal(new Vector3(10, 1, 10), Player.instance.transform.position);

        Script.Execute("press <Keyboard>/w");
        TestGame.Wait(1);
        Script.Execute("release <Keyboard>/w");

        Assert.True(Vector3.Distance(new Vector3(10, 1, 10), Player.instance.transform.position) > 3);
    }
}

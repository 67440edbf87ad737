/*
 * Saves a PlayerData with 42 gold and a wooden sword, drops the in-memory instance and loads it
 * back from disk. It then checks those values and that player.dat in the tests' data folder starts
 * with a zero byte.
 */
using Common;
using Models;
using Xunit;

public class SaveTests
{
    [Fact]
    public void APlayerSavedAsBinaryLoadsBack()
    {
        TestGame.MainMenu();
        PlayerData.Init(new PlayerData());
        PlayerData.instance.Gold = 42;
        PlayerData.instance.inventory.Add(new ItemData(ItemId.WoodenSword, 1));

        SaveSystem.SavePlayer();
        PlayerData.instance = null;
        PlayerData.Load();

        Assert.True(SaveSystem.IsSaveFileExists());
        Assert.Equal(42, PlayerData.instance.Gold);
        Assert.Contains(PlayerData.instance.inventory, i => i.Id == ItemId.WoodenSword && i.Amount == 1);
        Assert.Equal(0, System.IO.File.ReadAllBytes(System.IO.Path.Combine(TestGame.Data, "player.dat"))[0]);
    }
}

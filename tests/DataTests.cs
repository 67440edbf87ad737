/*
 * Loads the main menu so the item cache and translations exist, then checks that the wooden
 * sword's title keyword translates to its English name.
 */
using Common;
using Xunit;

public class DataTests
{
    [Fact]
    public void AnItemsTitleTranslatesToEnglish()
    {
        TestGame.MainMenu();

        Assert.Equal("Wooden Sword", Helper.Translate(Cache.GetItem(ItemId.WoodenSword).TitleKeywordId));
    }
}

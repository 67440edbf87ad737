using Xunit;

public class JsonHelperTests
{
    [Fact]
    public void ArraysRoundTripUnderTheItemsKey()
    {
        var json = JsonHelper.ToJson(new[] { 3, 1, 2 });

        Assert.Contains("\"Items\"", json);
        Assert.Equal(new[] { 3, 1, 2 }, JsonHelper.FromJson<int>(json));
    }
}

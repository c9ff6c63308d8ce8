using Xunit;

public class ExtensionsTests
{
    [Fact]
    public void ToEnumFallsBackOnUnknownName()
    {
        Assert.Equal(GameDifficulty.Hard, "hard".ToEnum<GameDifficulty>());
        Assert.Equal(GameDifficulty.Normal, "nonsense".ToEnum(true, GameDifficulty.Normal));
    }
}

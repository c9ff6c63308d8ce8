/*
 * Tests GameDifficulty's enum helpers. Next goes to the following value and wraps from the last to
 * the first, and HasNext is false on the last value. ToEnum matches a lowercase name, and for an
 * unknown name it returns the given fallback.
 */
using Xunit;

public class ExtensionsTests
{
    [Fact]
    public void NextWrapsAndHasNextStopsAtLast()
    {
        Assert.Equal(GameDifficulty.Normal, GameDifficulty.Easy.Next());
        Assert.Equal(GameDifficulty.VeryEasy, GameDifficulty.VeryHard.Next());
        Assert.False(GameDifficulty.VeryHard.HasNext());
        Assert.True(GameDifficulty.Hard.HasNext());
    }

    [Fact]
    public void ToEnumFallsBackOnUnknownName()
    {
        Assert.Equal(GameDifficulty.Hard, "hard".ToEnum<GameDifficulty>());
        Assert.Equal(GameDifficulty.Normal, "nonsense".ToEnum(true, GameDifficulty.Normal));
    }
}

/*
 * Checks that the game's seeded random source is deterministic: two instances built from one seed
 * give identical rolls in range.
 */
using Xunit;

public class CoreTests
{
    [Fact]
    public void GameRandomReplaysTheSameRollsFromTheSameSeed()
    {
        var a = new Machikoro.Random(42);
        var b = new Machikoro.Random(42);
        for (int i = 0; i < 100; i++)
        {
            int roll = a.Next(1, 7);
            Assert.Equal(roll, b.Next(1, 7));
            Assert.InRange(roll, 1, 6);
        }
        // Different seeds must also give different first values.
        Assert.NotEqual(new Machikoro.Random(1).Next(), new Machikoro.Random(2).Next());
    }
}

/*
 * Tests string-to-enum conversion with its fallback, enum-to-name mapping, the multi-key bubble
 * sort and the array index helpers.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using Xunit;

public class MiscTests
{
    [Fact]
    public void ToEnumReadsServerNamesAndFallsBackToDefault()
    {
        Assert.Equal(FriendState.requested, "requested".ToEnum<FriendState>());
        Assert.Equal(FriendState.nothing, Utils.ToEnum<FriendState>(""));
        Assert.Equal(FriendState.nothing, Utils.ToEnum<FriendState>("unknown"));
        // A numeric string is not accepted as an enum value; it falls back to the default just
        // like unknown text.
        Assert.Equal(FriendState.nothing, Utils.ToEnum<FriendState>("2"));
        Assert.Equal(FriendState.rejected, Utils.ToEnum("unknown", FriendState.rejected));
        Assert.Equal("friends", Utils.ToString(FriendState.friends));
        // An undefined enum value maps to null rather than to a number.
        Assert.Null(Utils.ToString((FriendState)99));
    }

    [Fact]
    public void BubbleSortWithSeveralComparisonsMakesTheLastOneThePrimaryKey()
    {
        var list = new List<Tuple<int, string>> {
            Tuple.Create(2, "b"), Tuple.Create(1, "b"), Tuple.Create(2, "a"), Tuple.Create(1, "a"),
        };
        // The comparisons run letter first, then number; the result is ordered by number with
        // letters breaking ties, so 2b,1b,2a,1a ends as 1a,1b,2a,2b.
        Utils.BubbleSort(ref list, new Comparison<Tuple<int, string>>[] {
            (x, y) => string.CompareOrdinal(x.Item2, y.Item2),
            (x, y) => x.Item1.CompareTo(y.Item1),
        });
        Assert.Equal(new[] { "1a", "1b", "2a", "2b" }, list.ConvertAll(t => t.Item1 + t.Item2).ToArray());

        int[] values = { 5, 6 };
        Assert.True(values.IsValidIndex(1));
        Assert.False(values.IsValidIndex(2));
        // A null array returns the given fallback instead of throwing.
        Assert.Equal(-1, Utils.SafeAt((int[])null, 0, -1));
    }
}

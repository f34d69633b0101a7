/*
 * Exercises StringEnumerationHelper's forward and backward literal search over one fixed string.
 * Each call passes a flag mask per type that selects which literals count, an optional count that
 * bounds the window, and an optional predicate that may refuse a hit. The LastFound properties and
 * IsFound then report the match taken.
 */
using System.Collections.Generic;
using DataExchange.Types;
using Xunit;

namespace DataExchange.Tests
{
    public class StringEnumerationHelperTests
    {
        /// <summary>
        /// Positions: '-' at 2 and 10, '+' at 6, digits at 12 and 13, and no '*' anywhere.
        /// </summary>
        private const string Text = "a - b + c - 42";

        /// <summary>
        /// Type 0 holds operators; type 1 holds a keyword and an entry with no literal, matched by
        /// the search delegate as the nearest digit.
        /// </summary>
        private static StringEnumerationHelper CreateHelper()
        {
            return new StringEnumerationHelper(
                (str, startIndex, count, type, flag, ethalon, reverse) =>
                {
                    // The delegate uses only str, startIndex and reverse, stepping toward the end
                    // or the start, so forward from 0 it returns 12.
                    int step = reverse ? -1 : 1;
                    for (int i = startIndex; i >= 0 && i < str.Length; i += step)
                        if (char.IsDigit(str[i]))
                            return i;
                    return -1;
                },
                new[] { new long[] { 1, 2, 4 }, new long[] { 1, 2 } },
                new[] { new[] { "+", "-", "*" }, new[] { "and", "" } });
        }

        [Fact]
        public void FindsNearestSelectedLiteralBothWays()
        {
            StringEnumerationHelper helper = CreateHelper();

            // Mask {3, 0} selects '+' and '-' of type 0, and the nearest of them from 0 is '-' at
            // 2.
            Assert.Equal(2, helper.FindNextLiteral(Text, 0, -1, new long[] { 3, 0 }, null));
            Assert.Equal(0, helper.LastFoundFlagType);
            Assert.Equal(2, helper.LastFoundFlag);
            Assert.Equal("-", helper.LastFoundLiteral);

            Assert.Equal(6, helper.FindNextLiteral(Text, 0, -1, new long[] { 1, 0 }, null));
            Assert.Equal("+", helper.LastFoundLiteral);

            Assert.Equal(6, helper.FindPrevLiteral(Text, 9, -1, new long[] { 3, 0 }, null));
            Assert.Equal("+", helper.LastFoundLiteral);
            Assert.Equal(10, helper.FindPrevLiteral(Text, 11, -1, new long[] { 3, 0 }, null));
            Assert.Equal("-", helper.LastFoundLiteral);

            // Only '*' is selected and it never occurs, so the search misses and the last-found
            // state is cleared, as the next checks show.
            Assert.Equal(-1, helper.FindNextLiteral(Text, 0, -1, new long[] { 4, 0 }, null));
            Assert.False(helper.IsFound);
            Assert.Equal(-1, helper.LastFoundFlagType);
            Assert.Equal(string.Empty, helper.LastFoundLiteral);
        }

        [Fact]
        public void RefusedHitIsPassedOver()
        {
            StringEnumerationHelper helper = CreateHelper();

            // Only '-' is selected and index 2 is refused, so the search goes on to 10; backward
            // from 13 with 10 refused, it lands on 2.
            Assert.Equal(10, helper.FindNextLiteral(Text, 0, -1, new long[] { 2, 0 }, index => index != 2));
            Assert.Equal(2, helper.FindPrevLiteral(Text, 13, -1, new long[] { 2, 0 }, index => index != 10));
            // The search after a refused hit keeps to the window that count gives.
            Assert.Equal(-1, helper.FindNextLiteral(Text, 0, 9, new long[] { 2, 0 }, index => index != 2));
            // Backward from 11 with count 9 the window is 3 to 11, so the '-' at 2 lies outside
            // it.
            Assert.Equal(-1, helper.FindPrevLiteral(Text, 11, 9, new long[] { 2, 0 }, index => index != 10));
            List<int> asked = new List<int>();
            // No '-' lies at or before 1, so the predicate is never asked.
            Assert.Equal(-1, helper.FindPrevLiteral(Text, 1, -1, new long[] { 2, 0 }, index => { asked.Add(index); return true; }));
            Assert.Empty(asked);
        }

        [Fact]
        public void EmptyLiteralIsFoundThroughSearchDelegate()
        {
            StringEnumerationHelper helper = CreateHelper();

            // Mask {0, 2} selects only the empty literal, which the delegate resolves to the digit
            // at 12.
            Assert.Equal(12, helper.FindNextLiteral(Text, 0, -1, new long[] { 0, 2 }, null));
            Assert.Equal(1, helper.LastFoundFlagType);
            Assert.Equal(2, helper.LastFoundFlag);
            Assert.Equal(string.Empty, helper.LastFoundLiteral);
            // With both selected, the nearer hit wins: '-' at 2 comes before the digit at 12.
            Assert.Equal(2, helper.FindNextLiteral(Text, 0, -1, new long[] { 2, 2 }, null));
            Assert.Equal(0, helper.LastFoundFlagType);
        }

        [Fact]
        public void CountWindowLimitsSearch()
        {
            StringEnumerationHelper helper = CreateHelper();

            // Forward, count 2 covers only 0 and 1, while count 3 reaches 2; backward from 9,
            // count 3 covers 7 to 9 and count 4 reaches '+' at 6.
            Assert.Equal(-1, helper.FindNextLiteral(Text, 0, 2, new long[] { 3, 0 }, null));
            Assert.Equal(2, helper.FindNextLiteral(Text, 0, 3, new long[] { 3, 0 }, null));
            Assert.Equal(-1, helper.FindPrevLiteral(Text, 9, 3, new long[] { 3, 0 }, null));
            Assert.Equal(6, helper.FindPrevLiteral(Text, 9, 4, new long[] { 3, 0 }, null));
        }
    }
}

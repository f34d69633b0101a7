/*
 * Finds the nearest occurrence of any of a configured set of literals in a string, searching
 * forward or backward within an optional window. flags[type][i] and literals[type][i] describe one
 * entry, and callers choose entries for each type with a bitmask. FindNextLiteral and
 * FindPrevLiteral hand a search callback to FindLiteral, which tries every selected entry and
 * keeps the best hit. The winning type and entry index are stored in fields that IsFound and the
 * LastFound properties read until the next search. Entries with an empty literal are searched
 * through the supplied searchText delegate instead of by ordinal text search.
 */
using System;
using System.Collections.Generic;

namespace DataExchange.Types
{
    public class StringEnumerationHelper
    {
        /// <summary>
        /// Called once per selected entry with the best index found so far (-1 if none); returns a
        /// better index, or -1.
        /// </summary>
        protected delegate int FindSpecifiedLiteralDelegate(int typeIndex, int flagIndex, int curFoundIndex);
        public delegate int SearchTextDelegate(string str, int startIndex, int count, int type, long flag, string ethalon, bool reverse);
		public delegate bool EnumerationAllowedDelegate(int index);

        protected SearchTextDelegate searchText;
        protected long[][] flags;
        protected string[][] literals;

        protected int lastFoundType = -1;
        protected int lastFoundFlagIndex = -1;

        /// <summary>
        /// Cache from a type and a requested mask to the matching entry indexes;
        /// GetIndexesFromFlags fills it and nothing clears it.
        /// </summary>
        protected Dictionary<int, Dictionary<long, int[]>> usedFlags = new Dictionary<int, Dictionary<long, int[]>>();

        public StringEnumerationHelper(SearchTextDelegate searchText, long[][] flags, string[][] literals)
        {
            this.searchText = searchText;
            this.flags = flags;
            this.literals = literals;
        }

        /// <summary>
        /// Returns the smallest position at or after startIndex where an allowed literal starts, or
        /// -1. A negative count means no upper bound; otherwise a hit must start before startIndex
        /// + count.
        /// </summary>
        public virtual int FindNextLiteral(string str, int startIndex, int count, long[] flags, EnumerationAllowedDelegate enumerationAllowed)
        {
			return this.FindLiteral(flags, (typeIndex, flagIndex, curFoundIndex) =>
			{
				int newFoundIndex = -1;

				int locIndex = startIndex;
				// The assignment inside the condition moves locIndex to the next hit; a miss
				// returns -1, which ends the loop. A restarted search keeps to the first window.
				while (locIndex < str.Length && (locIndex < startIndex + count || count < 0) &&
					(locIndex = this.SearchTextInternal(str, locIndex, count < 0 ? count : count - (locIndex - startIndex), typeIndex, this.flags[typeIndex][flagIndex],
					this.literals[typeIndex][flagIndex], false)) >= startIndex)
				{
					// A rejected hit restarts the search one character further on.
					if (enumerationAllowed == null || enumerationAllowed(locIndex))
					{
						// A hit that is not earlier than the current best loses, so on a tie the
						// entry tried first wins.
						if (curFoundIndex >= 0 && locIndex >= curFoundIndex)
							break;

						newFoundIndex = locIndex;

						break;
					}
					locIndex++;
				}

				return newFoundIndex;
			});
        }

		/// <summary>
		/// Mirror of FindNextLiteral: returns the largest allowed position at or before startIndex,
		/// searching down to startIndex - count + 1, or to the start of the string when count is
		/// negative.
		/// </summary>
		public virtual int FindPrevLiteral(string str, int startIndex, int count, long[] flags, EnumerationAllowedDelegate enumerationAllowed)
        {
			return this.FindLiteral(flags, (typeIndex, flagIndex, curFoundIndex) =>
			{
				int newFoundIndex = -1;

				int locIndex = startIndex;
				while (locIndex >= 0 && (locIndex >= startIndex - count + 1 || count < 0) &&
					(locIndex = this.SearchTextInternal(str, locIndex, count < 0 ? count : count - (startIndex - locIndex), typeIndex, this.flags[typeIndex][flagIndex],
					this.literals[typeIndex][flagIndex], true)) >= 0 && locIndex <= startIndex)
				{
					if (enumerationAllowed == null || enumerationAllowed(locIndex))
					{
						// Ties again keep the entry tried first.
						if (curFoundIndex >= 0 && locIndex <= curFoundIndex)
							break;

						newFoundIndex = locIndex;
						break;
					}
					// A rejected hit resumes the search one character lower.
					locIndex--;
				}

				return newFoundIndex;
			});
        }

        /// <summary>
        /// Walks types in order and, within each type, the selected entries in ascending order,
        /// passing the current best to each callback so that it reports only an improvement. The
        /// locals shadow the fields, which are written only at the end, so IsFound reflects this
        /// search alone and both fields become -1 when nothing is found.
        /// </summary>
        protected virtual int FindLiteral(long[] flags, FindSpecifiedLiteralDelegate findSpecifiedLiteral)
        {
            int foundIndex = -1;

            int[][] indexes = this.GetIndexesFromFlags(flags);

            int lastFoundIndex = -1;
            int lastFoundType = -1;
            int lastFoundFlagIndex = -1;

            for (int i = 0; i < indexes.Length; i++)
            {
                for (int j = 0; j < indexes[i].Length; j++)
                {
                    int curFoundIndex = findSpecifiedLiteral(i, indexes[i][j], lastFoundIndex);

                    if (curFoundIndex >= 0)
                    {
                        lastFoundIndex = curFoundIndex;
                        lastFoundType = i;
                        lastFoundFlagIndex = indexes[i][j];
                    }
                }
            }

            foundIndex = lastFoundIndex;

            this.lastFoundType = lastFoundType;
            this.lastFoundFlagIndex = lastFoundFlagIndex;

            return foundIndex;
        }

        /// <summary>
        /// Returns the start of a match, or -1. A non-empty literal is found by ordinal search from
        /// startIndex and rejected if it starts outside the window. Forward with startIndex 3 and
        /// count 4 the window is 3..6; in reverse with startIndex 10 and count 4 it is 7..10. A
        /// startIndex outside the string gives -1.
        /// </summary>
        protected virtual int SearchTextInternal(string str, int startIndex, int count, int type, long flag, string ethalon, bool reverse)
        {
            int index = -1;

            // An empty literal is passed to the delegate with all arguments; without a delegate it
            // is never found.
            if (string.IsNullOrEmpty(ethalon))
            {
                if (this.searchText != null)
                    index = this.searchText(str, startIndex, count, type, flag, ethalon, reverse);
            }
            else if (startIndex >= 0 && startIndex < str.Length)
            {
                int startOfArea = reverse ? (count < 0 ? 0 : startIndex - count + 1) : startIndex;
                int endOfArea = reverse ? startIndex : (count < 0 ? str.Length - 1 : startIndex + count - 1);

                if (reverse)
                    index = str.LastIndexOf(ethalon, startIndex, startIndex + 1, StringComparison.Ordinal);
                else
                    index = str.IndexOf(ethalon, startIndex, StringComparison.Ordinal);

                if (index < startOfArea || index > endOfArea)
                    index = -1;
            }
            return index;
        }

        /// <summary>
        /// For each type, selects the entries whose flag bits all lie inside the requested mask.
        /// Example: mask 0b0110 selects entries 0b0010, 0b0100 and 0b0110, but not 0b1000 or
        /// 0b0011. A zero mask selects nothing and is not cached.
        /// </summary>
        protected virtual int[][] GetIndexesFromFlags(long[] flags)
        {
            int[][] indexes = new int[flags.Length][];

            int typeIndex = 0;
            while (typeIndex < flags.Length)
            {
                List<int> currIndexes = new List<int>();

                Dictionary<long, int[]> flagsToIndexes = null;

                if (flags[typeIndex] != 0)
                {
                    if (!this.usedFlags.ContainsKey(typeIndex))
                    {
                        flagsToIndexes = new Dictionary<long, int[]>();
                        this.usedFlags.Add(typeIndex, flagsToIndexes);
                    }
                    else
                        flagsToIndexes = this.usedFlags[typeIndex];

                    // A cached result is reused as the same array instance.
                    if (flagsToIndexes.ContainsKey(flags[typeIndex]))
                    {
                        indexes[typeIndex] = flagsToIndexes[flags[typeIndex]];
                        typeIndex++;
                        continue;
                    }
                }

                if (flags[typeIndex] != 0)
                    for (int i = 0; i < this.flags[typeIndex].Length; i++)
                        if ((this.flags[typeIndex][i] & flags[typeIndex]) == this.flags[typeIndex][i])
                            currIndexes.Add(i);

                indexes[typeIndex] = currIndexes.ToArray();

                if (flagsToIndexes != null)
                    flagsToIndexes.Add(flags[typeIndex], indexes[typeIndex]);

                typeIndex++;
            }

            return indexes;
        }

        /// <summary>
        /// Reflects only the most recent FindLiteral call.
        /// </summary>
        public bool IsFound
        {
            get { return this.lastFoundType >= 0 && this.lastFoundFlagIndex >= 0; }
        }

        public int LastFoundFlagType
        {
            get { return this.IsFound ? this.lastFoundType : -1; }
        }

        public long LastFoundFlag
        {
            // Returns -1 when the last search found nothing; LastFoundLiteral gives an empty
            // string in that case.
            get { return this.IsFound ? this.flags[lastFoundType][this.lastFoundFlagIndex] : -1; }
        }

        public string LastFoundLiteral
        {
            get { return this.IsFound ? this.literals[lastFoundType][this.lastFoundFlagIndex] : string.Empty; }
        }
    }
}

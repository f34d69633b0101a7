/*
 * Applies and queries arrays of string bookmarks. ReplaceBookmarks rewrites a string by putting a
 * named text property of each bookmark in place of its range. FindBookmark returns the first
 * bookmark that covers or touches a given range. Neither method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DataExchange.Types
{
    public class StringBookmarkProcessor
    {
		/// <summary>
		/// Orders bookmarks by descending Index. Ties compare equal, and Array.Sort is unstable, so
		/// their relative order afterwards is not fixed.
		/// </summary>
		private static Comparison<StringBookmark> c_SortBookmarksByIndex = (x, y) =>
		{
			return x.Index > y.Index ? -1 :
				(x.Index < y.Index ? 1 : 0);
		};

        #region Public Methods
        /// <summary>
        /// Returns the input unchanged when the string is null or empty, when bookmarks is null or
        /// empty, or when the property name is null. Bookmarks whose property is missing or not a
        /// string are skipped, and an empty string value deletes the range.
        /// </summary>
        public string ReplaceBookmarks(string originalString, StringBookmark[] bookmarks, string replacePropertyName)
        {
            string modifiedString = originalString;

            if (modifiedString != null && modifiedString.Length > 0 &&
                bookmarks != null && bookmarks.Length > 0 &&
                replacePropertyName != null)
            {
				// Sorts the caller's array in place. Editing from the highest index down keeps
				// lower positions valid: for "abcdef" with (4,1)→"YY" and (1,2)→"X", the first
				// edit gives "abcdYYf" and the second gives "aXdYYf".
				Array.Sort(bookmarks, c_SortBookmarksByIndex);

                StringBuilder strBld = new StringBuilder(modifiedString);

                foreach (StringBookmark bookmark in bookmarks)
                {
                    string replace = bookmark.Properties[replacePropertyName] as string;

                    if (replace != null)
                    {
                        // A zero-length bookmark is a pure insertion at its index.
                        if (bookmark.Length > 0)
                            strBld.Remove(bookmark.Index, bookmark.Length);

                        strBld.Insert(bookmark.Index, replace);
                    }
                }

                modifiedString = strBld.ToString();
            }

            return modifiedString;
        }

        /// <summary>
        /// Scans in array order and returns the first match, or null. The range runs from
        /// startIndex to startIndex + length - 1. With inclusive the bookmark must span the whole
        /// range; without it, the bookmark must contain the first or the last position. Example:
        /// range (5,3) is 5..7, and bookmark (4,2) spans 4..5, so it matches only when inclusive is
        /// false.
        /// </summary>
        public StringBookmark FindBookmark(StringBookmark[] bookmarks, int startIndex, int length, bool inclusive)
        {
            StringBookmark foundBookmark = null;

            if (bookmarks != null && bookmarks.Length > 0)
            {
                int endIndex = startIndex + length - 1;

                foreach (StringBookmark bookmark in bookmarks)
                {
                    int bkStartIndex = bookmark.Index;
                    int bkEndIndex = bookmark.Index + bookmark.Length - 1;

                    if ((inclusive &&
                        (bkStartIndex <=startIndex && bkEndIndex >= endIndex)) ||
                        (!inclusive &&
                        ((bkStartIndex <= startIndex && bkEndIndex >= startIndex) ||
                        (bkStartIndex <= endIndex && bkEndIndex >= endIndex))))
                    {
                        foundBookmark = bookmark;
                        break;
                    }
                }
            }

            return foundBookmark;
        }
        #endregion
    }
}

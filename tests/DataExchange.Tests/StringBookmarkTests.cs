/*
 * Tests StringBookmark, a span of a text with properties and named links to other bookmarks, along
 * with its collection type and StringBookmarkProcessor. Freezing spreads through links, after
 * which writes neither throw nor take effect. Copy makes an unfrozen deep copy whose cycles point
 * at the copies. ReplaceBookmarks and FindBookmark work on spans of the shared Text.
 */
using DataExchange.Types;
using Xunit;

namespace DataExchange.Tests
{
    public class StringBookmarkTests
    {
        /// <summary>
        /// Spans used below: Hello at 0 with length 5, NAME at 6 with 4, owe at 16 with 3, SUM at
        /// 20 with 3.
        /// </summary>
        private const string Text = "Hello NAME, you owe SUM.";

        private static StringBookmark Mark(int index, int length, string value)
        {
            StringBookmark bookmark = new StringBookmark(Text, index, length);
            // Each bookmark stores its replacement text under the property key "value".
            bookmark.Properties["value"] = value;
            return bookmark;
        }

        [Fact]
        public void FreezeSpreadsThroughLinksAndBlocksWrites()
        {
            StringBookmark root = Mark(6, 4, "Ann");
            StringBookmark child = Mark(20, 3, "10");
            StringBookmark grandChild = Mark(0, 5, "Hi");
            // Indexing LinkedBookmarks with a new name on an unfrozen bookmark gives a collection
            // that can be added to.
            root.LinkedBookmarks["words"].Add(child);
            child.LinkedBookmarks["greeting"].Add(grandChild);

            root.Freeze();

            Assert.True(child.IsFrozen);
            Assert.True(grandChild.IsFrozen);
            // None of these writes throws, and none changes anything: value stays Ann and the
            // count stays 1.
            root.Properties["value"] = "Bob";
            root.Properties["other"] = 1;
            root.Properties.Clear();
            Assert.Equal("Ann", root.Properties["value"]);
            Assert.Equal(1, root.Properties.Count);
            // A frozen bookmark gives null for an unknown link name and keeps the words link after
            // RemoveLink.
            Assert.Null(root.LinkedBookmarks["new"]);
            root.LinkedBookmarks.RemoveLink("words");
            StringBookmark.StringBookmarkCollection words = root.LinkedBookmarks["words"];
            Assert.True(words.IsReadOnly);
            // The frozen collection reports IsReadOnly and ignores Add, the indexer set and
            // RemoveAt without throwing.
            words.Add(grandChild);
            words[0] = grandChild;
            words.RemoveAt(0);
            Assert.Same(child, Assert.Single(words));
            // ChangeBookmark returns false while frozen, and Index stays 6.
            Assert.False(root.ChangeBookmark(0, 2));
            Assert.Equal(6, root.Index);
        }

        [Fact]
        public void CopyIsDeepAndUnfrozen()
        {
            StringBookmark root = Mark(6, 4, "Ann");
            StringBookmark child = Mark(20, 3, "10");
            root.LinkedBookmarks["words"].Add(child);
            // The back link makes a cycle from the child to the root.
            child.LinkedBookmarks["back"].Add(root);
            root.Freeze();

            StringBookmark copy = root.Copy();

            Assert.False(copy.IsFrozen);
            Assert.Equal("NAME", copy.MarkedString);
            Assert.Equal("Ann", copy.Properties["value"]);
            StringBookmark childCopy = Assert.Single(copy.LinkedBookmarks["words"]);
            Assert.NotSame(child, childCopy);
            Assert.False(childCopy.IsFrozen);
            Assert.Equal("SUM", childCopy.MarkedString);
            // The copied cycle leads back to the root copy, not to the original root.
            Assert.Same(copy, Assert.Single(childCopy.LinkedBookmarks["back"]));
            // Changes to the copy leave the original's properties and links untouched.
            copy.Properties["value"] = "Bob";
            copy.LinkedBookmarks["words"].Add(Mark(0, 5, "Hi"));
            Assert.Equal("Ann", root.Properties["value"]);
            Assert.Single(root.LinkedBookmarks["words"]);
        }

        [Fact]
        public void ReplaceBookmarksWorksFromTheEnd()
        {
            StringBookmark[] bookmarks =
            {
                Mark(6, 4, "Ann"),
                Mark(0, 0, ">> "),
                Mark(20, 3, "10 EUR"),
                Mark(16, 3, null)
            };

            // Working from the end keeps earlier indexes valid. SUM at 20 becomes "10 EUR", the
            // null value at 16 leaves "owe" in place, NAME becomes Ann, and the zero-length mark
            // at 0 inserts ">> ".
            string result = new StringBookmarkProcessor().ReplaceBookmarks(Text, bookmarks, "value");

            Assert.Equal(">> Hello Ann, you owe 10 EUR.", result);
        }

        [Fact]
        public void FindBookmarkInclusiveAndNot()
        {
            StringBookmark hello = new StringBookmark(Text, 0, 5);
            StringBookmark name = new StringBookmark(Text, 6, 4);
            StringBookmark[] bookmarks = { hello, name };
            StringBookmarkProcessor processor = new StringBookmarkProcessor();

            // With inclusive true, a bookmark matches only if it contains the whole span. Index 1,
            // length 3 lies inside Hello; index 3, length 5 runs past Hello's end and gives null.
            Assert.Same(hello, processor.FindBookmark(bookmarks, 1, 3, true));
            Assert.Null(processor.FindBookmark(bookmarks, 3, 5, true));
            // With inclusive false, any overlap matches. Index 5, length 2 touches only NAME,
            // while index 5, length 1 covers just the space and gives null.
            Assert.Same(hello, processor.FindBookmark(bookmarks, 3, 5, false));
            Assert.Same(name, processor.FindBookmark(bookmarks, 5, 2, false));
            Assert.Null(processor.FindBookmark(bookmarks, 5, 1, false));
        }

        [Fact]
        public void IndexerSetRefreshesCachedArray()
        {
            // ToArray is called before and after the indexer set. The second call must show only
            // the new item.
            StringBookmark.StringBookmarkCollection collection = new StringBookmark.StringBookmarkCollection();
            StringBookmark first = new StringBookmark(Text, 0, 5);
            StringBookmark other = new StringBookmark(Text, 6, 4);
            collection.Add(first);
            Assert.Same(first, collection.ToArray()[0]);

            collection[0] = other;

            Assert.Same(other, Assert.Single(collection.ToArray()));
        }
    }
}

/*
 * Records a range (index and length) inside a string, together with a bag of named values and
 * named lists of linked bookmarks. The nested collection, property and link types each keep a
 * reference to their owning bookmark and consult its frozen state before changing anything.
 * Freezing spreads through every linked bookmark, and from then on mutators do nothing, or return
 * false or null, without throwing. Copy builds an instance of the runtime type through its copy
 * constructor. That constructor copies properties and links deeply and uses a per-thread map of
 * copies in progress, so a cycle of links ends at a copy already under way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataExchange.Types
{
    public class StringBookmark
    {
        /// <summary>
        /// List of bookmarks kept under one link name of an owning bookmark. Every mutator is
        /// skipped without error while IsReadOnly is true, and each mutator that runs drops the
        /// cached array.
        /// </summary>
        public class StringBookmarkCollection : IList<StringBookmark>
        {
            /// <summary>
            /// Null for a collection made with the public constructor or after Detach; in both
            /// cases IsReadOnly is false.
            /// </summary>
            private StringBookmark owner;
			/// <summary>
			/// Cache for ToArray, rebuilt lazily from collection; null means it must be rebuilt.
			/// </summary>
			private StringBookmark[] array;
            private List<StringBookmark> collection = new List<StringBookmark>();

            public StringBookmarkCollection() { }

            internal StringBookmarkCollection(StringBookmark owner)
            {
                this.owner = owner;
            }

            public StringBookmark Owner
            {
                get { return owner; }
            }

			/// <summary>
			/// Repeated calls return the same array instance until a mutation resets the cache, so
			/// every caller shares that array.
			/// </summary>
			public StringBookmark[] ToArray()
			{
				if (array == null)
				{
					array = collection.ToArray();
				}
				return array;
			}

            #region Internal Methods
            internal void Attach(StringBookmark owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Called when the list is removed from its owner; the collection then no longer
            /// follows the owner's frozen state and stays writable.
            /// </summary>
            internal void Detach()
            {
                this.owner = null;
            }
            #endregion

            #region IList<StringBookamrk> Members
            public IEnumerator<StringBookmark> GetEnumerator()
            {
                return collection.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return collection.GetEnumerator();
			}

			public StringBookmark this[int index]
            {
                get { return collection[index]; }
                // Ignored when read-only; an index outside the list still throws from the
                // underlying List.
                set
                {
                    if (!IsReadOnly)
                    {
                        collection[index] = value;
                        array = null;
                    }
                }
            }

            public int IndexOf(StringBookmark item)
            {
                return collection.IndexOf(item);
            }

            public void Insert(int index, StringBookmark item)
            {
                if (!IsReadOnly)
				{
					collection.Insert(index, item);
					array = null;
				}
			}

            public void RemoveAt(int index)
            {
                if (!IsReadOnly)
				{
					collection.RemoveAt(index);
					array = null;
				}
			}

            public int Count
            {
                get { return collection.Count; }
            }

            public void Clear()
            {
                if (!IsReadOnly)
				{
					collection.Clear();
					array = null;
				}
			}

            public void Add(StringBookmark item)
            {
                if (!IsReadOnly)
				{
					collection.Add(item);
					array = null;
				}
			}

            public bool Contains(StringBookmark item)
            {
                return collection.Contains(item);
            }

            /// <summary>
            /// Copies from the live list rather than the cached array and leaves the cache
            /// untouched.
            /// </summary>
            public void CopyTo(StringBookmark[] array, int arrayIndex)
            {
                collection.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// A collection without an owner is always writable; with one, it turns read-only as
            /// soon as the owner is frozen.
            /// </summary>
            public bool IsReadOnly
            {
                get { return owner == null ? false : owner.IsFrozen; }
            }

            /// <summary>
            /// Returns false both when the item is absent and when the collection is read-only; the
            /// cache is dropped even if nothing was removed.
            /// </summary>
            public bool Remove(StringBookmark item)
            {
                bool result = false;

                if (!IsReadOnly)
				{
					result = collection.Remove(item);
					array = null;
				}
				return result;
            }
            #endregion
        }

        /// <summary>
        /// Named values attached to a bookmark. A missing key reads as null and storing null
        /// deletes the key, so no entry ever holds null.
        /// </summary>
        public class StringBookmarkProperties
        {
            private StringBookmark owner;
            private Dictionary<string, object> properties = new Dictionary<string,object>();

            internal StringBookmarkProperties(StringBookmark owner)
            {
                this.owner = owner;
            }

            public StringBookmark Owner
            {
                get { return this.owner; }
            }

            public int Count
            {
                get { return this.properties.Count; }
            }

            /// <summary>
            /// Returns a fresh snapshot array; changing it leaves the dictionary unchanged.
            /// </summary>
            public string[] Keys
            {
                get
                {
                    string[] keys = new string[properties.Count];

                    if (keys.Length > 0)
                        this.properties.Keys.CopyTo(keys, 0);

                    return keys;
                }
            }

            /// <summary>
            /// Writes are ignored while the owner is frozen. Example: setting an existing key to
            /// null removes it and Count drops by one, while setting an absent key to null does
            /// nothing.
            /// </summary>
            public object this[string key]
            {
                get 
                {
                    object value = null;

                    if (properties.ContainsKey(key))
                        value = properties[key];

                    return value;
                }
                set
                {
                    if (!owner.IsFrozen)
                    {
                        if (properties.ContainsKey(key))
                        {
                            if (value != null)
                                properties[key] = value;
                            else
                                properties.Remove(key);
                        }
                        else if (value != null)
                        {
                            properties.Add(key, value);
                        }
                    }
                }
            }

            public void Clear()
            {
                if (!owner.IsFrozen)
                    this.properties.Clear();
            }

            /// <summary>
            /// Returns null when newOwner is null or frozen. Values are assigned as they are, so
            /// reference-type values end up shared between source and copy.
            /// </summary>
            public StringBookmarkProperties Copy(StringBookmark newOwner)
            {
                StringBookmarkProperties copy = null;

                if (newOwner != null && !newOwner.IsFrozen)
			   {
                    copy = new StringBookmarkProperties(newOwner);

                    foreach (KeyValuePair<string, object> prop in properties)
                       copy[prop.Key] = prop.Value;
               }

               return copy;
            }
        }

        /// <summary>
        /// Named lists of linked bookmarks for one owning bookmark. Every list created here is
        /// attached to that owner, so freezing the owner makes all of them read-only.
        /// </summary>
        public class StringBookmarkLinks
        {
            private StringBookmark owner;
            private Dictionary<string, StringBookmarkCollection> linkedBookmarks = new Dictionary<string,StringBookmarkCollection>();

            internal StringBookmarkLinks(StringBookmark owner)
            {
                this.owner = owner;
            }

            public StringBookmark Owner
            {
                get { return this.owner; }
            }

            public int Count
            {
                get { return this.linkedBookmarks.Count; }
            }

            public string[] Keys
            {
                get
                {
                    string[] keys = new string[linkedBookmarks.Count];

                    if (keys.Length > 0)
                        this.linkedBookmarks.Keys.CopyTo(keys, 0);

                    return keys;
                }
            }

            /// <summary>
            /// An unknown name creates and registers an empty list on the fly, but only while the
            /// owner is not frozen; on a frozen owner an unknown name returns null.
            /// </summary>
            public StringBookmarkCollection this[string key]
            {
                get 
                {
                    StringBookmarkCollection link = null;

                    if (linkedBookmarks.ContainsKey(key))
                        link = linkedBookmarks[key];
                    else if (!owner.IsFrozen)
                    {
                        link = new StringBookmarkCollection(owner);

                        linkedBookmarks.Add(key, link);
                    }

                    return link;
                }
            }

            /// <summary>
            /// Detaches the list before dropping it, so anyone still holding it gets a writable
            /// collection with no owner.
            /// </summary>
            public void RemoveLink(string key)
            {
                if (!owner.IsFrozen)
                {
                    if (linkedBookmarks.ContainsKey(key))
                    {
                        linkedBookmarks[key].Detach();
                        this.linkedBookmarks.Remove(key);
                    }
                }
            }

            /// <summary>
            /// Does nothing while the owner is frozen; otherwise every list is detached before the
            /// dictionary is emptied.
            /// </summary>
            public void Clear()
            {
                if (!owner.IsFrozen)
                {
                    foreach (KeyValuePair<string, StringBookmarkCollection> link in linkedBookmarks)
                    {
                        link.Value.Detach();
                    }

                    this.linkedBookmarks.Clear();
                }
            }

            /// <summary>
            /// Each linked bookmark is deep-copied through Copy, so the new links share no bookmark
            /// objects with the source; a bookmark met again through a cyclic link gets the copy
            /// already being made.
            /// </summary>
            public StringBookmarkLinks Copy(StringBookmark newOwner)
            {
                StringBookmarkLinks copy = null;

                if (newOwner != null && !newOwner.IsFrozen)
                {
                    copy = new StringBookmarkLinks(newOwner);

                    foreach (KeyValuePair<string, StringBookmarkCollection> link in linkedBookmarks)
                    {
                        // The indexer creates and registers an empty list on the copy, which works
                        // because newOwner was checked to be unfrozen.
                        StringBookmarkCollection newCollection = copy[link.Key];

                        // copying is filled by the copy constructor that is calling this method.
                        // Each bookmark not found there re-enters that constructor through Copy.
                        foreach (StringBookmark bookmark in link.Value)
                            newCollection.Add(copying != null && copying.ContainsKey(bookmark) ? copying[bookmark] : bookmark.Copy());
                    }
                }

                return copy;
            }
        }

        /// <summary>
        /// Accepts a range only if the string is non-null, index is non-negative and index plus
        /// length stays within the string. Example: for "hello" (length 5), index 2 with length 3
        /// passes (2 + 3 = 5), while index 3 with length 3 fails (6 &gt; 5).
        /// </summary>
        protected bool CheckSubstring(string originalString, int index, int length)
        {
            bool accept = false;

            if (originalString != null &&
                index >= 0 && length <= originalString.Length &&
                length + index <= originalString.Length)
            {
                accept = true;
            }

            return accept;
        }

        private string originalString;
		private int index = -1;
        private int length;
        private StringBookmarkProperties properties;
        private StringBookmarkLinks linkedBookmarks;
        /// <summary>
        /// Set once by Freeze and never cleared; the copy constructor does not carry it over.
        /// </summary>
        private bool isFrozen;
        // Source bookmarks whose copy constructor is running on this thread, with their copies.
        [ThreadStatic]
        private static Dictionary<StringBookmark, StringBookmark> copying;

        #region Constructors
        /// <summary>
        /// Copy constructor, reached from Copy through reflection. This bookmark is registered in
        /// copying before links are copied, so a link that cycles back to the source resolves to
        /// this instance. The finally block unregisters the source even when copying a link throws.
        /// The new bookmark starts unfrozen whatever the source's state.
        /// </summary>
        public StringBookmark(StringBookmark bookmark)
        {
            this.originalString = bookmark.originalString;
            this.index = bookmark.index;
            this.length = bookmark.length;
            this.properties = bookmark.properties.Copy(this);
            // The field is per-thread, so it starts out null on each thread and is created on
            // first use.
            if (copying == null)
                copying = new Dictionary<StringBookmark, StringBookmark>();
            copying.Add(bookmark, this);
            try
            {
                this.linkedBookmarks = bookmark.linkedBookmarks.Copy(this);
            }
            finally
            {
                copying.Remove(bookmark);
            }
        }

        /// <summary>
        /// Stores the range without calling CheckSubstring; only OverwriteBookmark and
        /// ChangeBookmark check it.
        /// </summary>
        public StringBookmark(string originalString, int index, int length)
        {
            this.originalString = originalString;
            this.index = index;
            this.length = length;

            this.properties = new StringBookmarkProperties(this);
            this.linkedBookmarks = new StringBookmarkLinks(this);
        }
        #endregion

        public bool IsFrozen
        {
            get { return isFrozen; }
        }

        /// <summary>
        /// isFrozen is set before recursing, so a cycle of links that reaches this bookmark again
        /// stops at the guard instead of looping.
        /// </summary>
        public void Freeze()
        {
            if (!isFrozen)
            {
                isFrozen = true;

                foreach (string key in linkedBookmarks.Keys)
                {
                    foreach (StringBookmark bookmark in linkedBookmarks[key])
                    {
                        bookmark.Freeze();
                    }
                }
            }
        }

        /// <summary>
        /// Builds an instance of the runtime type through a constructor taking one StringBookmark
        /// argument; a subclass without such a constructor makes Activator.CreateInstance throw.
        /// </summary>
        public virtual StringBookmark Copy()
        {
            StringBookmark copy = Activator.CreateInstance(this.GetType(), new object[] { this }) as StringBookmark;

            return copy;
        }

        /// <summary>
        /// Returns false and changes nothing when the bookmark is frozen or the range fails
        /// CheckSubstring. With clearRelatedData, properties are emptied and every link list is
        /// detached and dropped.
        /// </summary>
        public bool OverwriteBookmark(string originalString, int index, int length, bool clearRelatedData)
        {
            bool result = false;

            if (!IsFrozen && CheckSubstring(originalString, index, length))
            {
                this.originalString = originalString;
                this.index = index;
                this.length = length;

                if (clearRelatedData)
                {
                    properties.Clear();
                    linkedBookmarks.Clear();
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Moves the range within the current string and keeps properties and links.
        /// </summary>
        public bool ChangeBookmark(int index, int length)
        {
            return OverwriteBookmark(this.originalString, index, length, false);
        }
        
        public string OriginalString
        {
            get { return this.originalString; }
        }

        /// <summary>
        /// Computed on each read through Substring, so it follows the latest range.
        /// </summary>
        public string MarkedString
        {
            get { return originalString.Substring(this.index, this.Length); }
        }

        public int Index
        {
            get { return this.index; }
        }

        public int Length
        {
            get { return this.length; }
        }

        public StringBookmarkProperties Properties
        {
            get { return this.properties; }
        }

        public StringBookmarkLinks LinkedBookmarks
        {
            get { return this.linkedBookmarks; }
        }
    }
}

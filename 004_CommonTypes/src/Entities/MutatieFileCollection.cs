/*
 * Keeps MutatieFile entities in the list g from BaseEntityCollection and gives typed access to it:
 * indexing, adding, inserting, finding and enumerating all cast to or from MutatieFile. XML is
 * written as a mutatiefiles element with one mutatiefile child per item, and can be read back from
 * that layout, from a node's direct mutatiefile children, or from a generic items/item layout. The
 * nested enumerator wraps the list's enumerator and casts each element, so anything other than a
 * MutatieFile placed in g fails with InvalidCastException when reached.
 */
namespace CommonTypes.Entities
{
    using System;
    using System.Text;
    using System.Collections;
    using System.Collections.Generic;
    using MelriNor.Xml;
    using MelriNor.Data;
    using CommonTypes.Format;
    
    /// <summary>
    /// A collection of elements of type MutatieFile
    /// </summary>
    /// 
    [Serializable]
    public class MutatieFileCollection : BaseEntityCollection, IEnumerable<MutatieFile>
    {
        #region constructors

        public MutatieFileCollection()
            : base() { }

        /// <summary>
        /// Creates one MutatieFile per id, in the order given, with only its ID set.
        /// </summary>
        public MutatieFileCollection(IntCollection ids)
        {
            foreach (int i in ids)
            {
                g.Add(new MutatieFile(i));
            }
        }

        /// <summary>
        /// A null item leaves the collection empty, since Add skips nulls.
        /// </summary>
        public MutatieFileCollection(MutatieFile item)
            : this()
        {
            this.Add(new MutatieFile[] { item });
        }

        #endregion

        #region public properties

        public MutatieFile this[int index]
        {
            get { return (MutatieFile)g[index]; }
            set { g[index] = value; }
        }

        #endregion

        #region public methods

        private void Add(params BaseEntity[] items)
        {
            base.Add(items);
        }

        /// <summary>
        /// Null arrays and null elements are skipped; duplicates are not checked.
        /// </summary>
        public void Add(params MutatieFile[] items)
        {

            if (items != null)
            {

                foreach (MutatieFile item in items)
                {
                    if (item != null)
                        g.Add(item);
                }

            }
        }

        private void Add(BaseEntityCollection collection)
        {
            base.Add(collection);
        }

        /// <summary>
        /// Items go through the typed Add one by one, so null entries are skipped; a null
        /// collection adds nothing.
        /// </summary>
        public void Add(MutatieFileCollection collection)
        {
            if (collection != null)
            {

                foreach (MutatieFile item in collection)
                {
                    Add(new MutatieFile[] { item });
                }

            }
        }

        /// <summary>
        /// Unlike Add, the item goes into the list without a null check.
        /// </summary>
        public void Insert(int position, MutatieFile item)
        {
            g.Insert(position, item);
        }

        /// <summary>
        /// Hides the base Find with a typed result by casting what base.Find returns.
        /// </summary>
        public new MutatieFile Find(int id)
        {
            return (MutatieFile)base.Find(id);
        }

        public int IndexOf(MutatieFile item)
        {
            return g.IndexOf(item);
        }

        public int IndexOf(MutatieFile item, int index)
        {
            return g.IndexOf(item, index);
        }

        public int IndexOf(MutatieFile item, int index, int count)
        {
            return g.IndexOf(item, index, count);
        }

        public override string ToXml()
        {
            return ToXml("mutatiefiles");
        }

        /// <summary>
        /// With a root node a new child named by tag is appended, each item writes a mutatiefile
        /// element into it, and the root's outer XML is returned, not only the new child's. Without
        /// one the same layout is built as a string.
        /// </summary>
        public override string ToXml(string tag, Node root)
        {
            if (root != null)
            {
                Node mutatiefiles = root.AppendChild(tag);

                foreach (BaseEntity entity in g)
                {
                    entity.ToXml("mutatiefile", mutatiefiles);
                }
                return root.OuterXml;
            }

            StringBuilder ret = new StringBuilder();

            ret.Append("<" + tag + ">");

            foreach (BaseEntity entity in g)
            {
                ret.Append(entity.ToXml("mutatiefile"));
            }

            ret.Append("</" + tag + ">");

            return ret.ToString();
        }

        /// <summary>
        /// Appends items found under mutatiefiles/mutatiefile without clearing existing ones, so
        /// loading the same document twice duplicates them.
        /// </summary>
        public override void FromXml(MelriNor.Xml.Document d)
        {
            foreach (Node n in d.SelectNodes("mutatiefiles/mutatiefile"))
            {
                MutatieFile item = new MutatieFile();
                item.FromXml(n);
                g.Add(item);
            }
        }

        /// <summary>
        /// Reads only the direct mutatiefile children of the given node.
        /// </summary>
        public void FromXml(Node d)
        {
            foreach (Node n in d.SelectNodes("mutatiefile"))
            {
                MutatieFile item = new MutatieFile();
                item.FromXml(n);
                g.Add(item);
            }
        }

        /// <summary>
        /// Reads the generic items/item layout; each item node is parsed as a MutatieFile.
        /// </summary>
        public override void FromXmlItem(MelriNor.Xml.Document d)
        {
            foreach (Node n in d.SelectNodes("items/item"))
            {
                MutatieFile item = new MutatieFile();
                item.FromXml(n);
                g.Add(item);
            }

        }

        /// <summary>
        /// Each call returns a new typed enumerator over g.
        /// </summary>
        public IEnumerator<MutatieFile> GetEnumerator()
        {
            return new MutatieFileEnumerator(g.GetEnumerator());
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #endregion

        /// <summary>
        /// Forwards every call to the list's enumerator; only Current adds a cast.
        /// </summary>
        private class MutatieFileEnumerator : IEnumerator<MutatieFile>
        {
            private IEnumerator<BaseEntity> enumerator;

            public MutatieFileEnumerator( IEnumerator<BaseEntity> enumerator)
            {
                this.enumerator = enumerator;
            }

            #region IEnumerator Member

            public MutatieFile Current
            {
                get
                {
                    return (MutatieFile)enumerator.Current;
                }
            }

            public void Dispose()
            {
                enumerator.Dispose();
            }

            #endregion

            #region IEnumerator Member

            object IEnumerator.Current
            {
                get
                {
                    return enumerator.Current;
                }
            }

            #endregion

            #region IEnumerator Member

            public bool MoveNext()
            {
                return enumerator.MoveNext();
            }

            public void Reset()
            {
                enumerator.Reset();
            }

            #endregion
        }

        #region public properties

        /// <summary>
        /// Scans by index and removes an entry when its ID equals id; null entries are passed over.
        /// </summary>
        public void Remove(int id)
        {
            for (int i = 0; i < g.Count; i++)
            {
                if (g[i] != null && g[i].ID == id)
                    g.RemoveAt(i);
            }
        }

        /// <summary>
        /// Highest ID in the collection, found by sorting the IDs and taking the last, or 0 when
        /// empty; e.g. IDs 3, 7, 5 give 7.
        /// </summary>
        public int LastID
        {
            get
            {
                IntCollection ids = this.IDs;
                ids.Sort();
                if (ids.Count > 0)
                {
                    return ids[ids.Count - 1];
                }
                return 0;
            }
        }

        #endregion
    }
}

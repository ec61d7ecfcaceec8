using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
    #region RekeningkaartCollection
    #region class RekeningkaartCollection
    /// <summary>
    /// Rekeningkaart collection
    /// </summary>
    [Serializable]
    public class RekeningkaartCollection : HierarchicalBaseEntityCollection, IEnumerable<Rekeningkaart>
    {
        #region RekeningkaartEnumerator
        /// <summary>
        /// Casts each item as it is read. A non-Rekeningkaart item put into the underlying list
        /// would throw InvalidCastException on Current.
        /// </summary>
        class RekeningkaartEnumerator : IEnumerator<Rekeningkaart>
        {
            private IEnumerator<BaseEntity> enumerator;

            public RekeningkaartEnumerator(IEnumerator<BaseEntity> enumerator)
            {
                this.enumerator = enumerator;
            }

            public Rekeningkaart Current
            {
                get { return (Rekeningkaart)enumerator.Current; }
            }

            public void Dispose()
            {
                enumerator.Dispose();
            }

            object System.Collections.IEnumerator.Current
            {
                get { return enumerator.Current; }
            }

            public bool MoveNext()
            {
                return enumerator.MoveNext();
            }

            public void Reset()
            {
                enumerator.Reset();
            }
        }
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public RekeningkaartCollection()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ids">integer collection of rekeningkaart id</param>
        public RekeningkaartCollection(IntCollection ids)
        {
            // One card is built for each id by its database constructor, which may throw when a
            // record is not found.
            foreach (int id in ids)
            {
                this.Add(new Rekeningkaart(id));
            }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">rekeningkaart</param>
        public RekeningkaartCollection(Rekeningkaart item):this()
        {
            Add(item);
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>Rekeningkaart object at specified index</returns>
        public new Rekeningkaart this[int index]
        {
            get
            {
                return (Rekeningkaart)g[index];
            }
            set
            {
                g[index] = value;
            }
        }

        /// <summary>
        /// Hides the base Add for hierarchical entities
        /// </summary>
        /// <param name="items">Hierarchical items</param>
        private void Add(params HierarchicalBaseEntity[] items)
        {
            base.Add(items);
        }

        /// <summary>
        /// Append one or more Rekeningkaart to the end of collection
        /// </summary>
        /// <param name="items">Rekeningkaart items</param>
        public void Add(params Rekeningkaart[] items)
        {
            // A null array is ignored, and null items inside it are skipped.
            if (items != null)
            {
                foreach (Rekeningkaart item in items)
                {
                    if (item != null)
                    {
                        g.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the base Add for hierarchical collections
        /// </summary>
        /// <param name="collection">Collection to be added</param>
        private void Add(HierarchicalBaseEntityCollection collection)
        {
            base.Add(collection);
        }

        /// <summary>
        /// Appends collection of RekeningkaartCollection items to the end of the list
        /// </summary>
        /// <param name="collection">Collection to be added</param>
        public void Add(RekeningkaartCollection collection)
        {
            if (collection != null)
            {
                foreach (Rekeningkaart item in collection)
                {
                    this.Add(item);
                }
            }
        }

        /// <summary>
        /// Insert Rekeningkaart at a position
        /// </summary>
        /// <param name="position">Position in the collection</param>
        /// <param name="item">Rekeningkaart to be inserted</param>
        public void Insert(int position, Rekeningkaart item)
        {
            // Unlike Add, this does not skip a null item.
            g.Insert(position, item);
        }

        /// <summary>
        /// Find by id
        /// </summary>
        /// <param name="id">The ID</param>
        public new Rekeningkaart Find(int id)
        {
            return (Rekeningkaart)base.Find(id);
        }

        /// <summary>
        /// Return zero based index position of a specified item
        /// </summary>
        /// <param name="item">item to be searched</param>
        /// <returns>Zero based index position</returns>
        public int IndexOf(Rekeningkaart item)
        {
            return g.IndexOf(item);
        }

        /// <summary>
        /// Return zero based index position of a specified item
        /// </summary>
        /// <param name="item">item to be searched</param>
        /// <param name="index">start index</param>
        /// <returns>Zero based index position</returns>
        public int IndexOf(Rekeningkaart item, int index)
        {
            return g.IndexOf(item, index);
        }

        /// <summary>
        /// Return zero based index position of a specified item
        /// </summary>
        /// <param name="item">item to be searched</param>
        /// <param name="index">start index</param>
        /// <param name="count">number of records to consider</param>
        /// <returns>Zero based index position</returns>
        public int IndexOf(Rekeningkaart item, int index, int count)
        {
            return g.IndexOf(item, index, count);
        }

        /// <summary>
        /// Returns XML representation of this collection.
        /// Calls the virtual ToXml(root) method
        /// </summary>
        /// <returns>Xml string</returns>
        public override string ToXml()
        {
            return ToXml("rekeningkaarts");
        }

        /// <summary>
        /// Xml representation of this instance
        /// </summary>
        /// <param name="tag">Start tag</param>
        /// <returns>Xml string</returns>
        public override string ToXml(string tag, Node root)
        {
            if (root != null)
            {
                Node xRoot = root.AppendChild(tag);
                foreach (BaseEntity b in g)
                {
                    b.ToXml("rekeningkaart", xRoot);
                }
                return root.OuterXml;
            }
            else
            {
                StringBuilder result = new StringBuilder();
                result.Append(String.Concat("<", tag, ">"));
                foreach (BaseEntity b in g)
                {
                    result.Append(b.ToXml("rekeningkaart"));
                }
                result.Append(String.Concat("</", tag, ">"));
                return result.ToString();
            }
        }

        /// <summary>
        /// Xml serializer, serializes from Xml
        /// </summary>
        /// <param name="d">Base xml document</param>
        public override void FromXml(Document d)
        {
            // Expects the root element to be "rekeningkaarts". Items are appended to the existing
            // content, which is not cleared first.
            foreach (Node n in d.SelectNodes("rekeningkaarts/rekeningkaart"))
            {
                Rekeningkaart b = new Rekeningkaart();
                b.FromXml(n);
                g.Add(b);
            }
        }
        /// <summary>
        /// Xml serializer, serializes from Xml 
        /// </summary>
        /// <param name="d">Base xml node</param>
        public void FromXml(Node d)
        {
            // Reads the direct "rekeningkaart" children of the given node, the form written by
            // ToXml with a node.
            foreach (Node n in d.SelectNodes("rekeningkaart"))
            {
                Rekeningkaart b = new Rekeningkaart();
                b.FromXml(n);
                g.Add(b);
            }
        }
        /// <summary>
        /// Xml serializer, serializes from Xml in genesis DTE items format
        /// </summary>
        /// <param name="d">Base xml document</param>
        public override void FromXmlItem(Document d)
        {
            // Reads the generic items/item layout, with each item parsed as a card.
            foreach (Node n in d.SelectNodes("items/item"))
            {
                Rekeningkaart b = new Rekeningkaart();
                b.FromXml(n);
                g.Add(b);
            }
        }

        /// <summary>
        /// Gets IEnumerator.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        public new IEnumerator<Rekeningkaart> GetEnumerator()
        {
            return new RekeningkaartEnumerator(g.GetEnumerator());
        }

        /// <summary>
        /// Gets IEnumerator.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Finds a rekeningkaart by code
        /// </summary>
        /// <param name="code">Rekeningkaart code</param>
        /// <returns>The Rekeningkaart, or null when not found</returns>
        public Rekeningkaart FindCode(string code)
        {
            // Compares the string form of the code. A card with a null Code is skipped.
            foreach (Rekeningkaart item in g)
            {
                if (item.Code != null && item.Code.ToString() == code)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the collection of Code B36 representations as a string collection
        /// </summary>
        public StringCollection Codes
        {
            get
            {
                // A unique collection, so cards with the same code appear once.
                UniqueStringCollection codes = new UniqueStringCollection();
                foreach (Rekeningkaart kaart in g)
                {
                    if (kaart.Code != null)
                        codes.Add(kaart.Code.ToString());
                }

                return codes;
            }
        }

        /// <summary>
        /// Gets the collection of Code B36 values
        /// </summary>
        public LongCollection CodesB36Values
        {
            get
            {
                UniqueLongCollection codes = new UniqueLongCollection();
                foreach (Rekeningkaart kaart in g)
                {
                    codes.Add(kaart.Code.Value);
                }

                return codes;
            }
        }

        /// <summary>
        /// Get value of the entity by given path
        /// </summary>
        /// <param name="entityName">The name of the entity</param>
        /// <returns>Value of this entity</returns>
        public override object this[string entityName]
        {
            get
            {
                // A leading numeric part such as "3.subtotaal.debet" picks a start index and is
                // removed from the path. Without it the index is 0.
                string subject = entityName;
                string[] parts = entityName.Split(".".ToCharArray());
                int index = 0;
                if (MelriNor.Conversions.IsNumeric(parts[0]))
                {
                    index = MelriNor.Conversions.StringToInt(parts[0]);
                    if (subject.Length >= parts[0].Length + 1)
                    {
                        subject = subject.Substring(parts[0].Length + 1);
                    }
                    else
                    {
                        subject = "";
                    }

                    parts = subject.Split(".".ToCharArray());
                }

                // Adds up the named Money field over the items from the index back to item 0.
                // Items whose value is not Money are skipped. For example, "2.subtotaal.saldo"
                // sums items 2, 1 and 0. The result is null when none gives Money or the index is
                // out of range.
                if (parts[0] == "subtotaal")
                {
                    object result = null;

                    while (index >= 0 && index < this.g.Count)
                    {
                        // The path must go on past "subtotaal."; a bare "subtotaal" leaves
                        // Substring out of range.
                        object prop = ((Rekeningkaart)this.g[index])[subject.Substring("subtotaal.".Length)];
                        if (prop is Money)
                        {
                            if (result == null)
                            {
                                result = new Money(0);
                            }

                            ((Money)result).Value += ((Money)prop).Value;
                        }

                        index--;
                    }

                    return result;
                }
                else if (entityName == "codes")
                {
                    return Codes.ToString();
                }
                else
                {
                    return base[entityName];
                }
            }
        }
    }
    #endregion de clasa RekeningkaartCollection
    #endregion
}

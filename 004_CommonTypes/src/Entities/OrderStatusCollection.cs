/*
 * Typed wrapper over the list g from BaseEntityCollection that holds OrderStatus entities; the
 * indexer, the Add and Insert overloads, Find, IndexOf and the enumerator all cast to or from
 * OrderStatus. Serialization uses an orderstatuss element with one orderstatus child per item, and
 * loading accepts that layout, a node's direct orderstatus children, or the generic items/item
 * layout. Enumeration goes through a nested enumerator that casts each element of g, so a
 * non-OrderStatus entry in the list throws InvalidCastException when it is reached.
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
    /// A collection of elements of type OrderStatus
    /// </summary>
    /// 
    [Serializable]
    public class OrderStatusCollection : BaseEntityCollection, IEnumerable<OrderStatus>
    {
        #region constructors

        public OrderStatusCollection()
            : base() { }

        /// <summary>
        /// Builds one OrderStatus per id, keeping the order of ids, with nothing but the ID set.
        /// </summary>
        public OrderStatusCollection(IntCollection ids)
        {
            foreach (int i in ids)
            {
                g.Add(new OrderStatus(i));
            }
        }

        /// <summary>
        /// Passing null yields an empty collection because Add ignores null items.
        /// </summary>
        public OrderStatusCollection(OrderStatus item)
            : this()
        {
            this.Add(new OrderStatus[] { item });
        }

        #endregion

        #region public properties

        public OrderStatus this[int index]
        {
            get { return (OrderStatus)g[index]; }
            set { g[index] = value; }
        }

        #endregion

        #region public methods

        private void Add(params BaseEntity[] items)
        {
            base.Add(items);
        }

        /// <summary>
        /// A null array adds nothing and null elements are dropped; an item already present is
        /// added again.
        /// </summary>
        public void Add(params OrderStatus[] items)
        {

            if (items != null)
            {

                foreach (OrderStatus item in items)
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
        /// Copies items one at a time through the typed Add, so nulls are dropped; a null
        /// collection is ignored.
        /// </summary>
        public void Add(OrderStatusCollection collection)
        {
            if (collection != null)
            {

                foreach (OrderStatus item in collection)
                {
                    Add(new OrderStatus[] { item });
                }

            }
        }

        /// <summary>
        /// The item is inserted as given, with no null check as Add has.
        /// </summary>
        public void Insert(int position, OrderStatus item)
        {
            g.Insert(position, item);
        }

        /// <summary>
        /// Replaces the base Find with a typed version that casts the base result.
        /// </summary>
        public new OrderStatus Find(int id)
        {
            return (OrderStatus)base.Find(id);
        }

        public int IndexOf(OrderStatus item)
        {
            return g.IndexOf(item);
        }

        public int IndexOf(OrderStatus item, int index)
        {
            return g.IndexOf(item, index);
        }

        public int IndexOf(OrderStatus item, int index, int count)
        {
            return g.IndexOf(item, index, count);
        }

        public override string ToXml()
        {
            return ToXml("orderstatuss");
        }

        /// <summary>
        /// Given a root node, appends a child named by tag, lets each item write an orderstatus
        /// element into it, and returns the whole root's outer XML. With no node the same structure
        /// is produced as a string.
        /// </summary>
        public override string ToXml(string tag, Node root)
        {
            if (root != null)
            {
                Node orderstatuss = root.AppendChild(tag);

                foreach (BaseEntity entity in g)
                {
                    entity.ToXml("orderstatus", orderstatuss);
                }
                return root.OuterXml;
            }

            StringBuilder ret = new StringBuilder();

            ret.Append("<" + tag + ">");

            foreach (BaseEntity entity in g)
            {
                ret.Append(entity.ToXml("orderstatus"));
            }

            ret.Append("</" + tag + ">");

            return ret.ToString();
        }

        /// <summary>
        /// Adds items found under orderstatuss/orderstatus to whatever is already held; nothing is
        /// cleared first.
        /// </summary>
        public override void FromXml(MelriNor.Xml.Document d)
        {
            foreach (Node n in d.SelectNodes("orderstatuss/orderstatus"))
            {
                OrderStatus item = new OrderStatus();
                item.FromXml(n);
                g.Add(item);
            }
        }

        /// <summary>
        /// Looks only at the direct orderstatus children of the given node.
        /// </summary>
        public void FromXml(Node d)
        {
            foreach (Node n in d.SelectNodes("orderstatus"))
            {
                OrderStatus item = new OrderStatus();
                item.FromXml(n);
                g.Add(item);
            }
        }

        /// <summary>
        /// Parses each items/item node as an OrderStatus and appends it.
        /// </summary>
        public override void FromXmlItem(MelriNor.Xml.Document d)
        {
            foreach (Node n in d.SelectNodes("items/item"))
            {
                OrderStatus item = new OrderStatus();
                item.FromXml(n);
                g.Add(item);
            }

        }

        /// <summary>
        /// Returns a fresh typed enumerator over g on each call.
        /// </summary>
        public IEnumerator<OrderStatus> GetEnumerator()
        {
            return new OrderStatusEnumerator(g.GetEnumerator());
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #endregion

        /// <summary>
        /// Passes every call through to the wrapped enumerator; Current is the only member that
        /// casts.
        /// </summary>
        private class OrderStatusEnumerator : IEnumerator<OrderStatus>
        {
            private IEnumerator<BaseEntity> enumerator;

            public OrderStatusEnumerator( IEnumerator<BaseEntity> enumerator)
            {
                this.enumerator = enumerator;
            }

            #region IEnumerator Member

            public OrderStatus Current
            {
                get
                {
                    return (OrderStatus)enumerator.Current;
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
        /// Walks g by index and removes an entry when its ID matches; null entries are skipped.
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
        /// Largest ID held, taken as the last element after sorting, or 0 for an empty collection;
        /// IDs 4, 9, 2 give 9.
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

using System;
using System.Collections.Generic;

namespace CommonTypes.Entities
{
    /// <summary>
    /// Tree over entities, built by BaseEntityCollection.BuildIndex. The root has no Item and
    /// ID 0; a hierarchical item is placed under the node of its ParentID.
    /// </summary>
    public class Index
    {
        public BaseEntity Item;
        public Index Parent;
        public List<Index> Children = new List<Index>();

        public Index()
        {
        }

        public Index(BaseEntity item)
        {
            Item = item;
        }

        /// <summary>
        /// ID of the item, 0 for the root.
        /// </summary>
        public int ID
        {
            get { return Item != null ? Item.ID : 0; }
        }

        /// <summary>
        /// Adds a node under the node of its item's ParentID, or directly under this node when that
        /// parent is not in the tree. Nodes added earlier at this level whose ParentID is the new
        /// node's ID are moved under it, so the order of adding does not matter.
        /// </summary>
        public void Add(Index index)
        {
            HierarchicalBaseEntity h = index.Item as HierarchicalBaseEntity;
            Index parent = (h != null && h.ParentID != 0) ? Find(h.ParentID) : null;
            if (parent == null || parent == index)
            {
                parent = this;
            }
            index.Parent = parent;
            parent.Children.Add(index);

            if (index.ID == 0)
            {
                return;
            }
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                Index c = Children[i];
                h = c.Item as HierarchicalBaseEntity;
                if (c != index && h != null && h.ParentID == index.ID)
                {
                    Children.RemoveAt(i);
                    c.Parent = index;
                    index.Children.Insert(0, c);
                }
            }
        }

        /// <summary>
        /// Finds the node with the given ID in this node and below; null when absent.
        /// </summary>
        public Index Find(int id)
        {
            if (ID == id)
            {
                return this;
            }
            foreach (Index c in Children)
            {
                Index found = c.Find(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// All nodes below this one, depth first; this node itself is not included.
        /// </summary>
        public List<Index> AllItems
        {
            get
            {
                List<Index> result = new List<Index>();
                foreach (Index c in Children)
                {
                    result.Add(c);
                    result.AddRange(c.AllItems);
                }
                return result;
            }
        }
    }
}

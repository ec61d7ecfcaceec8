using System;
using System.Collections.Generic;

namespace CommonTypes.Entities
{
    /// <summary>
    /// Collection of <see cref="HierarchicalBaseEntity"/> items.
    /// </summary>
    [Serializable()]
    public class HierarchicalBaseEntityCollection : BaseEntityCollection
    {
        public HierarchicalBaseEntityCollection() : base()
        {
        }

        /// <summary>
        /// add item(s)
        /// </summary>
        public void Add(params HierarchicalBaseEntity[] items)
        {
            base.Add(items);
        }

        /// <summary>
        /// add item(s)
        /// </summary>
        public void Add(HierarchicalBaseEntityCollection collection)
        {
            base.Add(collection);
        }

        /// <summary>
        /// Moves every item whose ParentID names another item of this collection into that item's
        /// Children and sets its Parent. Items without a parent here stay at the top level.
        /// </summary>
        public void BuildHierarchy()
        {
            List<BaseEntity> all = new List<BaseEntity>(g);
            foreach (BaseEntity e in all)
            {
                HierarchicalBaseEntity item = e as HierarchicalBaseEntity;
                if (item == null || item.ParentID == 0)
                {
                    continue;
                }
                HierarchicalBaseEntity parent = all.Find(FindByID(item.ParentID)) as HierarchicalBaseEntity;
                if (parent != null && parent != item)
                {
                    g.Remove(item);
                    item.Parent = parent;
                    parent.Children.Add(item);
                }
            }
        }
    }
}

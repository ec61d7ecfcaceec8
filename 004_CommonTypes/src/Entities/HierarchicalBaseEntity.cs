using System;

namespace CommonTypes.Entities
{
    /// <summary>
    /// Entity that can sit in a tree: it points at its parent by ParentID, and
    /// HierarchicalBaseEntityCollection.BuildHierarchy links it to Parent and Children.
    /// </summary>
    [Serializable()]
    public class HierarchicalBaseEntity : BaseEntity
    {
        #region variables
        protected int _parentID = 0;
        protected HierarchicalBaseEntityCollection _children;
        /// <summary>
        /// The parent entity, set by BuildHierarchy; null for a top-level entity.
        /// </summary>
        public HierarchicalBaseEntity Parent;
        #endregion

        #region constructors
        public HierarchicalBaseEntity() : base()
        {
        }

        public HierarchicalBaseEntity(int id) : base(id)
        {
        }
        #endregion

        #region properties
        public int ParentID
        {
            get { return _parentID; }
            set { _parentID = value; }
        }

        /// <summary>
        /// Created on first access; derived entities return their own typed collection.
        /// </summary>
        public virtual HierarchicalBaseEntityCollection Children
        {
            get
            {
                if (_children == null)
                {
                    _children = new HierarchicalBaseEntityCollection();
                }
                return _children;
            }
        }
        #endregion
    }
}

/*
 * Builds a tree of rows for a list that is drawn with GDI calls. Each node keeps its children in
 * Items and a Parent link. Every node is also threaded into one prev/next chain that visits the
 * whole tree depth-first, parent before children, whether or not nodes are expanded. Add, Insert
 * and Remove splice a whole subtree into or out of that chain, then recompute ListIndex, Depth and
 * TreeLineBits from the parent. ListIndex numbers only rows reachable through expanded nodes,
 * which Find relies on, while FindID and BuildHierarchy walk the chain. VirtualListItemRow and
 * VirtualListItemBrush carry per-row cells and colour pairs.
 */
namespace Renterel.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;	
	using CommonTypes.Entities;
    using MelriNor.Data;
	
	/// <summary>
	/// Represents 1 item to be put in a "virtual list".  That is, a list
	/// which is drawn using GDI calls rather than by control elements.
	/// </summary>
	public class VirtualListItem : IDisposable
	{
		/// <summary>
		/// The colors for a normal entry (when the entry isn't selected)
		/// </summary>
		public VirtualListItemBrush NormalColors;

		/// <summary>
		/// The colors for a selected entry (when the entry is selected)
		/// </summary>
		public VirtualListItemBrush SelectedColors;

		/// <summary>
		/// The colors for a selected highlighted entry
		/// </summary>
		public VirtualListItemBrush SelectedHighlightedColors;

		/// <summary>
		/// The colors for a highlighted entry
		/// </summary>
		public VirtualListItemBrush HighlightedColors;

        /// <summary>
        /// Sublist of items that are a child (hierarchical) of this item
        /// </summary>
        public List<VirtualListItem> Items = new List<VirtualListItem>();
        /// <summary>
        /// Owning node, null for a root; Remove, MoveUp and MoveDown do nothing on a node without
        /// one.
        /// </summary>
        public VirtualListItem Parent;

        /// <summary>
        /// Taken from Data: a BaseEntity's ID, or a boxed int as is, otherwise 0, so all items
        /// without such data share ID 0.
        /// </summary>
        public int ID {
            get {
                BaseEntity baseEntity = Data as BaseEntity;
                if (baseEntity != null)
                    return baseEntity.ID;

                if (Data is int)
                    return (int)Data;
  
                return 0;
            }
        }

        /// <summary>
        /// Collects this node's ListIndex and then, through each child's own ListIndices, those of
        /// the whole subtree. Children below a collapsed node keep whatever ListIndex SetIndices
        /// last gave them, since it skips them.
        /// </summary>
        public MelriNor.Data.IntCollection ListIndices {
            get {
                MelriNor.Data.IntCollection list = new MelriNor.Data.IntCollection();
                list.Add(this.ListIndex);
                foreach (VirtualListItem child in this.Items)
                    list.Add(child.ListIndices);
                return list;
            }
        }

        /// <summary>
        /// Gathers the IDs of this node and every descendant, expanded or not, this node first.
        /// </summary>
        public MelriNor.Data.IntCollection ItemIDs {
            get { 
                MelriNor.Data.IntCollection list = new MelriNor.Data.IntCollection();
                list.Add(ID);
                if (this.Items != null)
                    foreach (VirtualListItem child in this.Items)
                        list.Add(child.ItemIDs);

                return list;
            }
        }

        /// <summary>
        /// Same walk as ItemIDs, keeping only nodes with Highlight set.
        /// </summary>
        public MelriNor.Data.IntCollection HighlightedIDs {
            get { 
                MelriNor.Data.IntCollection list = new MelriNor.Data.IntCollection();

                if (this.Highlight)
                    list.Add(ID);

                if (this.Items != null)
                    foreach (VirtualListItem child in this.Items)
                        list.Add(child.HighlightedIDs);

                return list;
            }
        }

        /// <summary>
        /// Selected nodes of this subtree in depth-first order, this node first; Expanded is
        /// ignored.
        /// </summary>
        public List<VirtualListItem> SelectedItems {
            get { 
                List<VirtualListItem> list = new List<VirtualListItem>();

                if (this.Selected)
                    list.Add(this);

                if (this.Items != null)
                    foreach (VirtualListItem child in this.Items)
                        list.AddRange(child.SelectedItems);

                return list;
            }

        }

        /// <summary>
        /// Same walk as SelectedItems, for Checked nodes.
        /// </summary>
        public List<VirtualListItem> CheckedItems {
            get { 
                List<VirtualListItem> list = new List<VirtualListItem>();

                if (this.Checked)
                    list.Add(this);

                if (this.Items != null)
                    foreach (VirtualListItem child in this.Items)
                        list.AddRange(child.CheckedItems);

                return list;
            }

        }
        
		/// <summary>
		/// Is the item checked?
		/// </summary>
		public bool Checked;
		
		/// <summary>
		/// Is the item selected?
		/// </summary>
		public bool Selected;

        /// <summary>
        /// Index in the global list.
        /// </summary>
        public int ListIndex;
        
        public bool LazyLoad = false;
        public Object LazyLoadData;


        /// <summary>
        /// Type : 0 data, 1 info, etc.
        /// </summary>
        public int Type = 0;

        /// <summary>
        /// Values for Type.
        /// </summary>
        public static class VirtualListItemType
        {
            public const int Item = 0;
        }

        /// <summary>
        /// userdata
        /// </summary>
        public Object Data;

        /// <summary>
        /// Decides whether SetIndices numbers the children and whether Find searches below this
        /// node; the prev/next chain includes the children either way.
        /// </summary>
        public bool Expanded;
        /// <summary>
        /// 1 bit per level, 0=last item, 1=not-last item, followed by last item too.
        /// </summary>
        public int TreeLineBits;
        /// <summary>
        /// Zero for a root, otherwise one more than Parent's, kept up to date by SetDepth; it also
        /// selects the bit that SetTreelineBits writes for the children.
        /// </summary>
        public int Depth;
        public bool Highlight = false;

        public string ImageKey = "transp";

        public String Tooltip = "";

		/// <summary>
		/// Neighbours in the depth-first chain across the whole tree, which are not necessarily
		/// siblings.
		/// </summary>
		public VirtualListItem prev;
		public VirtualListItem next;
        public static string DragDropDataType = "MelriNor.Controls.VirtualListItem";

        /// <summary>
        /// Relinks this node and all its descendants into a new chain in depth-first order. This
        /// node's prev becomes null and the last descendant's next becomes null, so on an inner
        /// node this cuts the subtree off from the nodes around it.
        /// </summary>
        public void RebuildPrevNext() {
            //rebuild the next and prev lists in this structure.
            List<VirtualListItem> vlis = new List<VirtualListItem>();
            vlis.Add(this);
            _rebuidlPrevNextAddChildren(vlis);
            for (int i = 0; i < vlis.Count; i++) {
                vlis[i].next = null;
                if (i > 0) {
                    vlis[i].prev = vlis[i - 1];
                    vlis[i - 1].next = vlis[i];
                }
                else
                    vlis[i].prev = null;
            }

        }

        void _rebuidlPrevNextAddChildren(List<VirtualListItem> vlis) {
            foreach (VirtualListItem vli in this.Items) {
                vlis.Add(vli);
                vli._rebuidlPrevNextAddChildren(vlis);
            }
        }

        /// <summary>
        /// Appends item, together with any subtree it already has, as the last child. Adding B to a
        /// node whose last child A has child A1 links A1 to B, and links B's deepest last node to
        /// A1's old next. Tree-line bits are refreshed from the former last child on, because that
        /// child stops being last; Math.Max keeps the start at 0 when item is the first child.
        /// </summary>
        public void Add(VirtualListItem item) {
            //item may itself be a multilevel virtual list item.
            //first, determine the last item in the newItem.
            VirtualListItem testLast = item.FindLastItem();
            VirtualListItem last = this.FindLastItem();
            item.prev = last;
            testLast.next = last.next;
            if (testLast.next != null) {
                testLast.next.prev = testLast;
            }
            last.next = item;
            item.Parent = this;
            this.Items.Add(item);
            this.SetIndices(this.ListIndex);
            item.SetDepth();
            this.SetTreelineBits(Math.Max(0, this.Items.Count - 2));
        }

        /// <summary>
        /// An index at or past the end falls back to Add, and a negative index throws from the
        /// Items lookup. Otherwise item's subtree enters the chain just before the child at
        /// insertBefore and takes over that child's prev link, which is the parent itself when
        /// inserting at 0. Every child's bits are refreshed because positions shift.
        /// </summary>
        public void Insert(VirtualListItem item, int insertBefore) {
            
            if (insertBefore >= this.Items.Count) {
                this.Add(item);
                return;
            }
            //useful for drag&drop
            VirtualListItem testLast = item.FindLastItem();
            VirtualListItem next = this.Items[insertBefore];
            item.prev = next.prev;
            testLast.next = next;
            next.prev = testLast;
            if (item.prev != null)
                item.prev.next = item;

            item.Parent = this;
            this.Items.Insert(insertBefore, item);
            this.SetIndices(this.ListIndex);
            item.SetDepth();
            this.SetTreelineBits();
        }

        /// <summary>
        /// Detaches this subtree and closes the chain gap between this node's prev and the node
        /// after its deepest last descendant. The subtree keeps its internal links and Depth; Add
        /// or Insert reset these when it is placed again.
        /// </summary>
        public void Remove() {
            if (this.Parent==null) return;
            VirtualListItem testLast = null;
            VirtualListItem myParent = this.Parent;
            
            this.Parent.Items.Remove(this);
            testLast = this.FindLastItem();

            if (prev != null)
                prev.next = testLast.next;
            if (testLast.next != null)
                testLast.next.prev = prev;
            prev = null;
            testLast.next = null;
            this.Parent = null;
            myParent.SetIndices(myParent.ListIndex);
            myParent.SetDepth();
            myParent.SetTreelineBits();
        }

        /// <summary>
        /// Follows the last child at each level, whatever Expanded is, and returns this node when
        /// it has no children; LastItem gives the same node by recursion.
        /// </summary>
        protected VirtualListItem FindLastItem() {
            VirtualListItem i = this;
            while (i.Items.Count > 0) {
                i = i.Items[i.Items.Count - 1];
            }
            return i;
        }

        /// <summary>
        /// Finds its own slot among the siblings by matching ListIndex, then removes itself and
        /// reinserts one place earlier, so moving B in A, B, C gives B, A, C. Returns false for a
        /// root or a first child.
        /// </summary>
        public bool MoveUp() {
            if (this.Parent==null) return false;
            for (int i = 0; i < Parent.Items.Count; i++) {
                if (this.Parent.Items[i].ListIndex == this.ListIndex) {
                    if (i <= 0) break;
                    VirtualListItem myParent = this.Parent;
                    this.Remove();
                    myParent.Insert(this,i-1);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// After Remove the sibling list is one shorter, so inserting at i + 1 lands after the old
        /// next sibling. Moving B in A, B, C leaves A, C, and index 2 equals the count, so Add
        /// gives A, C, B.
        /// </summary>
        public bool MoveDown() {
            if (this.Parent==null) return false;
            for (int i = 0; i < Parent.Items.Count; i++) {
                if (this.Parent.Items[i].ListIndex == this.ListIndex) {
                    if (i >= Parent.Items.Count - 1) break;
                    VirtualListItem myParent = this.Parent;
                    this.Remove();
                    myParent.Insert(this, i+1);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks forward along the chain, so only this node and those after it are searched, hidden
        /// ones included; the first match wins.
        /// </summary>
        public VirtualListItem FindID(int id) {
            for (VirtualListItem item = this; item != null; item = item.next) {
                if (item.ID == id)
                    return item;
            }
            return null;
        }


        public VirtualListItem FindID(int id, int type) {
            for (VirtualListItem item = this; item != null; item = item.next) {
                if (item.Type == type && item.ID == id)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Looks for the node whose ListIndex equals index in the visible part of this subtree.
        /// SetIndices gives children ascending indices, so the wanted child is the last one whose
        /// ListIndex is not above index. The range is halved until at most four children remain,
        /// and those are then scanned.
        /// </summary>
        public VirtualListItem Find(int index) {
            //binary search
            if (this.ListIndex == index) {
                return this;
            }
            if (this.ListIndex > index)
                return null;
            if (!Expanded)
                return null;
            if (this.Items.Count == 0)
                return null;
            //search children
            int s = 0;
            int e = this.Items.Count;
            // s moves to m rather than m + 1 because the wanted child may be Items[m] itself. With
            // children at 1, 5, 6, 9, 12 and 20, searching for 10 sets s to 3 and stops, and the
            // scan recurses into the child at 9 because 12 is above 10.
            while ((e - s) > 4) {
                int m = (e + s) / 2;
                if (Items[m].ListIndex < index)
                    s=m;
                else if (Items[m].ListIndex > index)
                    e=m;
                else
                    return Items[m];
            }
            for (int i = s; i < e; i++) {
                if (i < Items.Count - 1 ) {
                    if (Items[i].ListIndex <= index && Items[i + 1].ListIndex > index) {
                        return Items[i].Find(index);
                    }
                }
                else {
                    // The last child's range runs to the end of the subtree, so it is searched
                    // without an upper-bound check.
                    return Items[i].Find(index);
                }
            }
            //not found
            return null;
        }

        public VirtualListItem LastItem()
        {
                if (Items.Count>0)
                    return Items[Items.Count-1].LastItem();

                return this;
        }

        /// <summary>
        /// Expands every ancestor and reports whether any was collapsed; ListIndex is not
        /// renumbered here, so SetIndices has to run for newly shown rows to get indices.
        /// </summary>
        public bool EnsureVisble() {
            bool res = false;
            for (VirtualListItem item = Parent; item != null; item = item.Parent) {
                if (!item.Expanded)
                    res = true;
                item.Expanded = true;
            }
            return res;
        }

        /// <summary>
        /// True when every ancestor is expanded; a root counts as visible.
        /// </summary>
        public bool IsVisible() {
            for (VirtualListItem item = Parent; item != null; item = item.Parent) {
                if (!item.Expanded)
                    return false;
            }
            return true;
            
        }

		public void SetDepth()
		{
            if (Parent!=null)
                Depth = Parent.Depth + 1;
            else
                Depth = 0;
            foreach (VirtualListItem item in Items) 
                item.SetDepth();
        }

		public void SetTreelineBits() {
            this.SetTreelineBits(0);
		}
        
        /// <summary>
        /// Each child inherits this node's bits, with the bit for this node's Depth set when more
        /// siblings follow it and cleared when it is last. Under a depth-0 root with bits 0, three
        /// children get 1, 1 and 0. Under the first of those (depth 1, bits 1), a non-last
        /// grandchild gets 3 and the last one gets 1.
        /// </summary>
        protected void SetTreelineBits(int start) {
            int depthBit = 1 << Depth;
            for (int i = start; i < this.Items.Count; i++) {
                if (i < 0) continue;
                if (i < this.Items.Count - 1) //not last item
                    Items[i].TreeLineBits = TreeLineBits | depthBit;
                else
                    Items[i].TreeLineBits = TreeLineBits & (~depthBit);
                Items[i].SetTreelineBits();
            }
        }

        /// <summary>
        /// Changes only descendants, not this node, and renumbers nothing; with deep false, only
        /// the direct children change.
        /// </summary>
        public void ExpandAll(bool deep) {
            foreach (VirtualListItem item in Items)
            {
                item.Expanded = true;
                if (deep)
                    item.ExpandAll(deep);
            }
        }
        
        public void CollapseAll(bool deep) {
            foreach (VirtualListItem item in Items) {
                item.Expanded = false;
                if (deep)
                    item.CollapseAll(deep);
            }
        }

        /// <summary>
        /// Numbers this node and, only when it is expanded, its descendants in depth-first order,
        /// and returns the next free index. For an expanded root with a collapsed child A, which
        /// has two children, and a child B, SetIndices(0) gives root 0, A 1 and B 2, and returns 3.
        /// </summary>
        public int SetIndices(int index) {
            this.ListIndex = index++;
            if (this.Expanded)
                foreach (VirtualListItem item in Items)
                    index = item.SetIndices(index);
            return index;
        }

        #region Disposable
        /// <summary>
		/// The destructor calls the Dispose method.
		/// </summary>
		~VirtualListItem()
		{
			Dispose(false);
		}

		/// <summary>
		/// Method used to dispose this object (explicit)
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// dispose of this object
		/// </summary>
		/// <param name="disposing">true, if explicit; false, if from destructor</param>
		protected virtual void Dispose(bool disposing)
		{
			// Explicit disposal disposes the whole child subtree, and Data when it is IDisposable;
			// the finalizer path disposes nothing. Clone copies the Data reference, so a clone and
			// its original share that object.
			if (disposing)
			{
				foreach (VirtualListItem item in Items)
				{
					if (item!=null)
                        item.Dispose();
				}
				if (Data is IDisposable)
					((IDisposable)Data).Dispose();
			}
        }
        #endregion

        #region convenience methods

        public void ClearHighlights() {
            Highlight = false;
            if (Items != null)
                foreach (VirtualListItem item in this.Items)
                    item.ClearHighlights();
        }

        /// <summary>
        /// Drops the brush sets on the whole subtree without disposing them.
        /// </summary>
        public void ClearCustomColors() {
            this.NormalColors = null;
            this.SelectedColors = null;
            this.SelectedHighlightedColors = null;
            this.HighlightedColors = null;
            if (Items != null)
                foreach (VirtualListItem item in this.Items)
                    item.ClearCustomColors();
        }

        /// <summary>
        /// Each entity becomes a collapsed child through Add, and AddVI then adds the Children of
        /// hierarchical entities beneath it, recursively.
        /// </summary>
        public void LoadBaseEntityCollection(BaseEntityCollection ctes) {
            foreach (BaseEntity cte in ctes) {
                AddVI(this, cte);
            }
        }

        protected void AddVI(VirtualListItem parent, BaseEntity cte) {
            VirtualListItem vli = new VirtualListItem();
            vli.Data = cte;
            vli.Expanded = false;
            vli.Type = 0;
            parent.Add(vli);
            vli.SetDepth();
            //add children
            HierarchicalBaseEntity hcte = cte as HierarchicalBaseEntity;
            if (hcte != null) {
                foreach (HierarchicalBaseEntity child in hcte.Children) {
                    AddVI(vli, child);
                }
            }
        }

        /// <summary>
        /// Copies only the fields listed here; the clone has no children, parent, chain links,
        /// tree-line bits, tooltip or colour sets.
        /// </summary>
        public VirtualListItem Clone() {
            VirtualListItem item = new VirtualListItem();
            item.Checked = this.Checked;
            item.Data = this.Data;
            item.Depth = this.Depth;
            item.Expanded = this.Expanded;
            item.Highlight = this.Highlight;
            item.ImageKey = this.ImageKey;
            item.ListIndex = this.ListIndex;
            item.Type = this.Type;
            return item;
        }

        /// <summary>
        /// call this when all items are added to the list.
        /// It uses the hierarchical ParentID values from the data to build the tree.
        /// </summary>
        public void BuildHierarchy() {
            // Takes a snapshot of every node after this one in the chain and sorts it by ID for
            // FindIdx. Moving nodes therefore does not disturb the loop, and this node itself is
            // never moved.
            List<VirtualListItem> vlis = new List<VirtualListItem>(this.Items.Count);
            //make sure all items top levels show up
            for (VirtualListItem item = this.next; item != null; item = item.next) {
                vlis.Add(item);
            }
            vlis.Sort(new Comparison<VirtualListItem>(idxsort));
            foreach (VirtualListItem item in vlis) {
                HierarchicalBaseEntity hcte = item.Data as HierarchicalBaseEntity;
                // Only nodes with a positive ParentID whose parent is found in the snapshot move;
                // with duplicate IDs, FindIdx returns whichever match it reaches first.
                if (hcte != null && hcte.ParentID > 0) {
                    VirtualListItem parent = FindIdx(hcte.ParentID, vlis);
                    if (parent != null && item != parent) {
                        item.Remove();
                        parent.Add(item);
                    }
                }
            }
            // Depth is recomputed along the whole chain once all moves are done.
            for (VirtualListItem item = this; item!=null; item = item.next)
                item.SetDepth();         
        }

        int idxsort(VirtualListItem a, VirtualListItem b) {
            return a.ID.CompareTo(b.ID);
        }

        /// <summary>
        /// Requires idx sorted by ascending ID; it narrows while more than four entries remain,
        /// scans the rest, and returns null when no entry has the ID.
        /// </summary>
        protected VirtualListItem FindIdx(int ID, List<VirtualListItem> idx) {
            int l = 0;
            int r = idx.Count;
            while (r - l > 4) {
                int mid = (l + r) / 2;
                int cmp = idx[mid].ID.CompareTo(ID);
                if (cmp > 0)
                    r = mid;
                else if (cmp < 0)
                    l = mid;
                else
                    return idx[mid];
            }
            for (int i = l; i < r; i++) {
                if (idx[i].ID == ID)
                    return idx[i];
            }
            return null;
        }

        /// <summary>
        /// Sets Checked on descendants whose BaseEntity ID is in cteIDs; it never clears a check
        /// and does not test this node.
        /// </summary>
        public void SetChecked(IntCollection cteIDs) {
            if (Items != null) {
                foreach (VirtualListItem item in Items) {
                    if (item != null) {
                        if (item.Data != null && item.Data is BaseEntity && cteIDs.Contains((item.Data as BaseEntity).ID))
                            item.Checked = true;
                        if (item.Items != null)
                            item.SetChecked(cteIDs);
                    }
                }
            }
        }


        public void ClearSelection() {
            this.Selected = false;
            if (Items != null) {
                foreach (VirtualListItem item in Items) {
                    item.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Applies the value to this node and every descendant, expanded or not.
        /// </summary>
        public void SetSelection(bool Selected) {
            this.Selected = Selected;
            if (Items != null) {
                foreach (VirtualListItem item in Items) {
                    item.SetSelection(Selected);
                }
            }
        }

        #endregion
    }
	
	/// <summary>
	/// Item that specifies a row, usually used for displaying the list with columns
	/// </summary>
    public class VirtualListItemRow : IDisposable
    {
        /// <summary>
        /// Cells for this row
        /// </summary>
        public List<VirtualListItemColumn> Columns = new List<VirtualListItemColumn>();

        /// <summary>
        /// Virtual list item used for tree lines, etc.
        /// </summary>
        public VirtualListItem Item;

        /// <summary>
        /// User data
        /// </summary>
        public Object Data;

        #region Disposable
        /// <summary>
        /// The destructor calls the Dispose method.
        /// </summary>
        ~VirtualListItemRow()
        {
            Dispose(false);
        }

        /// <summary>
        /// Method used to dispose this object (explicit)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// dispose of this object
        /// </summary>
        /// <param name="disposing">true, if explicit; false, if from destructor</param>
        protected virtual void Dispose(bool disposing)
        {
            // Disposes the linked item and its subtree, but not Data or the cells.
            if (disposing)
            {
                if (Item != null)
                    Item.Dispose();
            }
        }
        #endregion
    }
	
	/// <summary>
	/// Brush set for a VirtualListItem.  Can be used for the Highlighted colors,
	/// normal colors, etc.
	/// </summary>
	public class VirtualListItemBrush : IDisposable
	{
		/// <summary>
		/// Foreground
		/// </summary>
		public Brush Fg;

		/// <summary>
		/// Background
		/// </summary>
		public Brush Bg;
		
		#region Disposable
		/// <summary>
		/// The destructor calls the Dispose method.
		/// </summary>
		~VirtualListItemBrush()
		{
			Dispose(false);
		}

		/// <summary>
		/// Method used to dispose this object (explicit)
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// dispose of this object
		/// </summary>
		/// <param name="disposing">true, if explicit; false, if from destructor</param>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Empty ctor, use for serialization
		/// </summary>
		public VirtualListItemBrush()
		{
		}
		
		/// <summary>
		/// Convenience ctor
		/// </summary>
		/// <param name="bg">background</param>
		/// <param name="fg">foreground</param>
		public VirtualListItemBrush(Brush bg, Brush fg)
		{
			// The brushes are stored as given, and this class's Dispose leaves them undisposed.
			Bg = bg;
			Fg = fg;
		}
		#endregion
	}
}

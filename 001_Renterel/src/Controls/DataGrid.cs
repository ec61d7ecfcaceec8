/*
 * Loads a collection of business entities into the grid's virtual item tree. Each entity becomes
 * an item under a fresh expanded root, hierarchical entities add their children recursively, and
 * the tree is reindexed once it is built.
 */
using System;
using System.Windows.Forms;

using CommonTypes.Entities;
using MelriNor;
using MelriNor.Xml;
using MelriNor.Data;

namespace Renterel.Controls
{	
	public class DataGrid : DataGridBase
	{
		public BaseEntityCollection CTEData = new BaseEntityCollection();

		public void SetData(BaseEntityCollection data) 
		{
			SetData(data, false);
		}

		public void SetData(BaseEntityCollection data, bool addEmpty) 
		{
			CTEData = data;
			Reload(data, addEmpty);
		}
		
		/// <summary>
		/// Unlike the one-argument SetData, this overload appends the blank rows by default.
		/// </summary>
		public void Reload(BaseEntityCollection data) 
		{
			Reload(data, true);
		}

		public void Reload(BaseEntityCollection data, bool addEmpty) 
		{
			CTEData = data;
			this.data = new VirtualListItem();
			this.data.Expanded = true;

			foreach(BaseEntity b in CTEData)
				AddVI(this.data, b);

			if (addEmpty) 
			{
				// Six empty items with no entity become blank rows below the data.
				for (int x = 0; x < 6; x++)
				{
					this.data.Add(new VirtualListItem());
				}
			}

			ReindexData();
		}

		protected void AddVI(VirtualListItem parent, BaseEntity b) 
		{
			VirtualListItem vi = new VirtualListItem();
			vi.Data = b;
			vi.Expanded = false;
			vi.Type = VirtualListItem.VirtualListItemType.Item;

			parent.Add(vi);
			// Depth is set only after Add, when the item is already attached under its parent.
			vi.SetDepth();

			HierarchicalBaseEntity hbe = b as HierarchicalBaseEntity;
			if (hbe != null) 
			{
                foreach (HierarchicalBaseEntity hbe2 in hbe.Children)
					AddVI(vi, hbe2);
			}
		}
	}
}

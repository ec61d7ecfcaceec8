/*
 * Typed collection of DebCred entities layered over the untyped store g, which it inherits from
 * HierarchicalBaseEntityCollection. Lookups by Code scan the items in list order and return the
 * first match. BinaryFind offers a faster search but only works when the list is ordered by Code.
 * The base Add overloads are hidden as private, so items come in through typed overloads that skip
 * nulls. XML round-trips write each item as a "debcred" element and read them back by appending
 * new DebCred objects to g.
 */
namespace CommonTypes.Entities
{
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
#endregion Using Directives

	[Serializable]
	public class DebCredCollection
		: HierarchicalBaseEntityCollection, IEnumerable<DebCred>
	{

		/// <summary>
		/// Builds a new B36Collection on every read, holding one Code per item in list order.
		/// </summary>
		public B36Collection Codes
		{
			get
			{
				B36Collection coll = new B36Collection();
				foreach (DebCred item in this)
					coll.Add(item.Code);
				return coll;
			}
		}
		/// <summary>
		/// Gathers every item's AdresIDs into a fresh UniqueIntCollection on each read.
		/// </summary>
		public IntCollection AdresIDs
		{
			get
			{
				IntCollection ids = new UniqueIntCollection();
				foreach (DebCred item in this)
					ids.Add(item.AdresIDs);
				return ids;
			}
		}
		/// <summary>
		/// Linear scan that returns the first item whose Code equals code and whose Type is 1, or
		/// null if none matches. FindCredCode does the same for Type 2, and FindCode ignores Type.
		/// </summary>
		public DebCred FindDebCode(B36 code)
		{
			foreach (DebCred item in this)
				if (item.Code == code && item.Type == 1)
					return item;
			return null;
		}
		public DebCred FindCredCode(B36 code)
		{
			foreach (DebCred item in this)
				if (item.Code == code && item.Type == 2)
					return item;
			return null;
		}
		public DebCred FindCode(B36 code)
		{
			foreach (DebCred item in this)
				if (item.Code == code)
					return item;
			return null;
		}
		/// <summary>
		/// Binary search through the base BinaryFind with BFD_Code as the comparer. It only gives
		/// correct results when the items are sorted ascending by Code.
		/// </summary>
		public DebCred BinaryFind(B36 code)
		{
			return (DebCred)this.BinaryFind(new BinaryFindDelegate(BFD_Code), code);
		}
		/// <summary>
		/// Comparer for BinaryFind: a null item or a null Code returns -1, which ranks it below the
		/// searched value. Otherwise it returns the result of Code.CompareTo.
		/// </summary>
		private int BFD_Code(BaseEntity item, object value)
		{
			if (item == null || ((DebCred)item).Code == null)
				return -1;
			return ((DebCred)item).Code.CompareTo((B36)value);
		}

		#region Constructors
		public DebCredCollection()
		{
		}
		/// <summary>
		/// Creates one DebCred per id through DebCred(int) and adds each straight to g.
		/// </summary>
		public DebCredCollection(IntCollection ids)
		{
			foreach (int id in ids)
				g.Add(new DebCred(id));
		}
		public DebCredCollection(DebCred item)
			: this()
		{
			this.Add(item);
		}
		#endregion Constructors

		public new DebCred this[int index]
		{
			get { return (DebCred)g[index]; }
			set { g[index] = value; }
		}

		#region All Add methods

		/// <summary>
		/// Hidden as private so outside callers can only add DebCred items through the typed
		/// overloads below.
		/// </summary>
		private new void Add(params HierarchicalBaseEntity[] items)
		{
			base.Add(items);
		}
		/// <summary>
		/// Ignores a null array and skips null entries, so Add(a, null, b) adds only a and b.
		/// </summary>
		public void Add(params DebCred[] items)
		{
			if (items != null)
				foreach (DebCred item in items)
					if (item != null)
						this.g.Add(item);
		}
		private new void Add(HierarchicalBaseEntityCollection collection)
		{
			base.Add(collection);
		}
		public void Add(DebCredCollection collection)
		{
			if (collection != null)
				foreach (DebCred item in collection)
					this.Add(item);
		}

		#endregion All Add methods

		/// <summary>
		/// Unlike Add, Insert does no null check and puts item at position directly in g.
		/// </summary>
		new public void Insert(int position, DebCred item)
		{
			g.Insert(position, item);
		}
		new public DebCred Find(int id)
		{
			return (DebCred)base.Find(id);
		}

		new public int IndexOf(DebCred item)
		{
			return g.IndexOf(item);
		}
		new public int IndexOf(DebCred item, int index)
		{
			return g.IndexOf(item, index);
		}
		new public int IndexOf(DebCred item, int index, int count)
		{
			return g.IndexOf(item, index, count);
		}

		#region Xml

		/// <summary>
		/// Uses "debcreds" as the wrapper tag, which matches the path FromXml(Document) reads back.
		/// </summary>
		public override string ToXml()
		{
			return this.ToXml("debcreds");
		}
		/// <summary>
		/// With a root node, the wrapper is appended under root and the whole root's OuterXml is
		/// returned. Without one, the XML is built as a string from each item's own ToXml output.
		/// </summary>
		public override string ToXml(string tag, MelriNor.Xml.Node root)
		{
			if (root != null)
			{
				MelriNor.Xml.Node n = root.AppendChild(tag);
				foreach (BaseEntity item in g)
					item.ToXml("debcred", n);
				return root.OuterXml;
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<" + tag + ">");
				foreach (BaseEntity item in g)
					sb.Append(item.ToXml("debcred"));
				sb.Append("</" + tag + ">");
				return sb.ToString();
			}
		}
		/// <summary>
		/// Appends one DebCred per debcreds/debcred node to the existing items without clearing
		/// them first. The Node overload reads direct debcred children, and FromXmlItem reads
		/// items/item.
		/// </summary>
		public override void FromXml(MelriNor.Xml.Document d)
		{
			foreach (MelriNor.Xml.Node nDebCred in d.SelectNodes("debcreds/debcred"))
			{
				DebCred debcred = new DebCred();
				debcred.FromXml(nDebCred);
				g.Add(debcred);
			}
		}
		public void FromXml(MelriNor.Xml.Node d)
		{
			foreach (MelriNor.Xml.Node nDebCred in d.SelectNodes("debcred"))
			{
				DebCred debcred = new DebCred();
				debcred.FromXml(nDebCred);
				g.Add(debcred);
			}
		}

		public override void FromXmlItem(MelriNor.Xml.Document d)
		{
			foreach (MelriNor.Xml.Node nDebCred in d.SelectNodes("items/item"))
			{
				DebCred debcred = new DebCred();
				debcred.FromXml(nDebCred);
				g.Add(debcred);
			}

		}
		public new IEnumerator<DebCred> GetEnumerator()
		{
			return new DebCredEnumerator(g.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Wraps the base enumerator and casts each BaseEntity to DebCred, so an element of another
		/// type in g throws InvalidCastException on Current.
		/// </summary>
		private class DebCredEnumerator
			: IEnumerator<DebCred>
		{
			private IEnumerator<BaseEntity> enumerator;
			public DebCredEnumerator(IEnumerator<BaseEntity> enumerator)
			{
				this.enumerator = enumerator;
			}
			public DebCred Current
			{
				get
				{
					return (DebCred)enumerator.Current;
				}
			}
			public void Dispose()
			{
				enumerator.Dispose();
			}
			object IEnumerator.Current
			{
				get
				{
					return enumerator.Current;
				}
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
		#endregion Xml
	}
}

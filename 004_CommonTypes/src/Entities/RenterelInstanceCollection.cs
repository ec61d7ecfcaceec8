/*
 * Typed collection of RenterelInstance built on BaseEntityCollection. The typed indexer, Find and
 * the enumerator cast what the base stores, and the public Add overloads skip nulls. ToXml wraps
 * each item's "arproinstance" element in an "arproinstances" element, which is the layout
 * FromXml(Document) reads back. Every XML reader appends the parsed items to whatever the
 * collection already holds rather than replacing it.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;



namespace CommonTypes.Entities {
    [Serializable]
	public class RenterelInstanceCollection : BaseEntityCollection, IEnumerable<RenterelInstance>, IEnumerable {
		#region Constructors
		public RenterelInstanceCollection() : base() { }
		/// <summary>
		/// Builds one RenterelInstance from each id alone, in the order the ids are enumerated.
		/// </summary>
		public RenterelInstanceCollection(MelriNor.Data.IntCollection ids) : base() {
			foreach(int i in ids) {
				base.Add(new RenterelInstance(i));
			}
		}
		public RenterelInstanceCollection(RenterelInstance item) : this() { Add(item); }
		#endregion

		#region Indexer
		public new RenterelInstance this[int index] {
			// The read is cast, so an element of another entity type throws InvalidCastException
			// here.
			get { return (RenterelInstance)base[index]; }
			set { base[index] = value; }
		}
		#endregion

		#region Add & Insert
		/// <summary>
		/// DO NOT USE
		/// </summary>
		/// <param name="items">Objects.</param>
		void Add(params BaseEntity[] items) { base.Add(items); }
		/// <summary>
		/// A null array and null elements are skipped silently; for example, Add(a, null, b) adds
		/// two items.
		/// </summary>
		public void Add(params RenterelInstance[] items) {
			if(items != null) {
				foreach(RenterelInstance i in items) {
					if(i != null) {
						base.Add(i);
					}
				}
			}
		}
		/// <summary>
		/// DO NOT USE
		/// </summary>
		/// <param name="collection">BaseEntityCollection.</param>
		void Add(BaseEntityCollection collection) { base.Add(collection); }
		/// <summary>
		/// Walks the other collection through its typed enumerator and adds each item in turn; a
		/// null collection is ignored.
		/// </summary>
		public void Add(RenterelInstanceCollection collection) {
			if (collection != null) {
				foreach (var item in collection) {
					Add(item);				
				}	
			}
		}
		/// <summary>
		/// Passes the item straight to g without the null filtering that Add applies.
		/// </summary>
		public void Insert(int position, RenterelInstance item) {
			g.Insert(position, item);
		}
		#endregion

		#region Find()
		public new RenterelInstance Find(Int32 id) {
			return (RenterelInstance)base.Find(id);
		}
		#endregion

		#region IndexOf() , didn' know I could overload ;-)
		public int IndexOf(RenterelInstance item) { return g.IndexOf(item);	}
		public int IndexOf(RenterelInstance item, int index) { return g.IndexOf(item, index); }
		public int IndexOf(RenterelInstance item, int index, int count) { return g.IndexOf(item, index, count); }
		#endregion

		#region Xml output

		public override string ToXml() { return ToXml("arproinstances"); }
		/// <summary>
		/// With a root, appends a tag element, lets each entity write itself under it, and returns
		/// root.OuterXml, which covers the whole root. Without a root, it places each entity's XML
		/// between an opening and closing tag; an empty collection yields
		/// "&lt;arproinstances&gt;&lt;/arproinstances&gt;" from ToXml().
		/// </summary>
		public override string ToXml(string tag, MelriNor.Xml.Node root) {
			if(root != null) {
				MelriNor.Xml.Node node = root.AppendChild(tag);

				foreach(BaseEntity b in this) {
					b.ToXml("arproinstance", node);
				}
				return root.OuterXml;
			} else {
				StringBuilder sb = new StringBuilder();

				sb.Append("<" + tag + ">");
				foreach(BaseEntity b in this) {
					sb.Append(b.ToXml("arproinstance"));
				}
				sb.Append("</" + tag + ">");
				return sb.ToString();
			}
		}
		#endregion

		#region Xml input

		/// <summary>
		/// Reads only arproinstance elements directly under arproinstances, the layout ToXml
		/// produces.
		/// </summary>
		public override void FromXml(MelriNor.Xml.Document d) {
			MelriNor.Xml.NodeList nl = d.SelectNodes("arproinstances/arproinstance");
			foreach(MelriNor.Xml.Node n in nl) {
				RenterelInstance t = new RenterelInstance();
				t.FromXml(n);
				Add(t);
			}
		}
		/// <summary>
		/// Selects arproinstance children relative to the given node, for a node that already
		/// points at the wrapper element.
		/// </summary>
		public void FromXml(MelriNor.Xml.Node d) {
			MelriNor.Xml.NodeList nl = d.SelectNodes("arproinstance");
			foreach(MelriNor.Xml.Node n in nl) {
				RenterelInstance t = new RenterelInstance();
				t.FromXml(n);
				Add(t);
			}
		}

		/// <summary>
		/// Reads the generic items/item layout and treats every item element as an RenterelInstance.
		/// </summary>
		public override void FromXmlItem(MelriNor.Xml.Document d) {
			MelriNor.Xml.NodeList nl = d.SelectNodes("items/item");
			foreach(MelriNor.Xml.Node n in nl) {
				RenterelInstance t = new RenterelInstance();
				t.FromXml(n);
				Add(t);
			}
		}
		#endregion
		#region IEnumerablePart

		public new IEnumerator<RenterelInstance> GetEnumerator() {
			// Wraps the base enumerator so foreach yields typed items; the non-generic Current
			// returns each element uncast.
			return new RenterelInstanceEnumerator(((IEnumerable<BaseEntity>)this).GetEnumerator());
		}
		System.Collections.IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>
		/// Casts each element as it is read, so a non-RenterelInstance stored through the base
		/// collection throws InvalidCastException during enumeration.
		/// </summary>
		private class RenterelInstanceEnumerator : IEnumerator<RenterelInstance> {
			IEnumerator<BaseEntity> enumerator;

			public RenterelInstanceEnumerator(IEnumerator<BaseEntity> enumerator) { this.enumerator = enumerator; }

			public RenterelInstance Current { get { return (RenterelInstance)(BaseEntity)enumerator.Current; } }

			public void Dispose() { enumerator.Dispose(); }

			Object System.Collections.IEnumerator.Current { get { return enumerator.Current; } }

			public bool MoveNext() { return enumerator.MoveNext(); }

			public void Reset() { enumerator.Reset(); }
		}
		#endregion
	}
}

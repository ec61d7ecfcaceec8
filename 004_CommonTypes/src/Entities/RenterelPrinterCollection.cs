/*
 * Typed collection of RenterelPrinter over BaseEntityCollection. Reads through the indexer, Find
 * and the enumerator cast stored entities back to RenterelPrinter, and the public Add overloads
 * drop nulls. XML output puts each item's "arproprinter" element inside an "arproprinters"
 * wrapper. FromXml(Document) reads that same layout back. Every reader appends parsed printers to
 * the existing contents rather than clearing first.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;



namespace CommonTypes.Entities {
    [Serializable]
	public class RenterelPrinterCollection : BaseEntityCollection, IEnumerable<RenterelPrinter>, IEnumerable {
		#region Constructors
		public RenterelPrinterCollection() : base() { }
		/// <summary>
		/// Adds one RenterelPrinter per id, built from the id alone, in enumeration order.
		/// </summary>
		public RenterelPrinterCollection(MelriNor.Data.IntCollection ids) : base() {
			foreach(int i in ids) {
				base.Add(new RenterelPrinter(i));
			}
		}
		public RenterelPrinterCollection(RenterelPrinter item) : this() { Add(item); }
		#endregion

		#region Indexer
		public new RenterelPrinter this[int index] {
			// The read is cast, so an element that is not a RenterelPrinter throws
			// InvalidCastException.
			get { return (RenterelPrinter)base[index]; }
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
		/// Null arrays and null entries are ignored, so Add(p, null) stores only p.
		/// </summary>
		public void Add(params RenterelPrinter[] items) {
			if(items != null) {
				foreach(RenterelPrinter i in items) {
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
		/// Enumerates the source through its typed enumerator and appends each printer; a null
		/// source is ignored.
		/// </summary>
		public void Add(RenterelPrinterCollection collection) {
			if (collection != null) {
				foreach (var item in collection) {
					Add(item);				
				}	
			}
		}
		/// <summary>
		/// Unlike Add, there is no null check before the item reaches g.
		/// </summary>
		public void Insert(int position, RenterelPrinter item) {
			g.Insert(position, item);
		}
		#endregion

		#region Find()
		public new RenterelPrinter Find(Int32 id) {
			return (RenterelPrinter)base.Find(id);
		}
		#endregion

		#region IndexOf() , didn' know I could overload ;-)
		public int IndexOf(RenterelPrinter item) { return g.IndexOf(item);	}
		public int IndexOf(RenterelPrinter item, int index) { return g.IndexOf(item, index); }
		public int IndexOf(RenterelPrinter item, int index, int count) { return g.IndexOf(item, index, count); }
		#endregion

		#region Xml output

		public override string ToXml() { return ToXml("arproprinters"); }
		/// <summary>
		/// With a root, creates the tag element under it, writes each entity into it and returns
		/// the whole root's OuterXml. Without a root, it concatenates each entity's markup between
		/// the tag pair; no items gives just "&lt;arproprinters&gt;&lt;/arproprinters&gt;".
		/// </summary>
		public override string ToXml(string tag, MelriNor.Xml.Node root) {
			if(root != null) {
				MelriNor.Xml.Node node = root.AppendChild(tag);

				foreach(BaseEntity b in this) {
					b.ToXml("arproprinter", node);
				}
				return root.OuterXml;
			} else {
				StringBuilder sb = new StringBuilder();

				sb.Append("<" + tag + ">");
				foreach(BaseEntity b in this) {
					sb.Append(b.ToXml("arproprinter"));
				}
				sb.Append("</" + tag + ">");
				return sb.ToString();
			}
		}
		#endregion

		#region Xml input

		/// <summary>
		/// Expects the arproprinters/arproprinter layout that ToXml writes.
		/// </summary>
		public override void FromXml(MelriNor.Xml.Document d) {
			MelriNor.Xml.NodeList nl = d.SelectNodes("arproprinters/arproprinter");
			foreach(MelriNor.Xml.Node n in nl) {
				RenterelPrinter t = new RenterelPrinter();
				t.FromXml(n);
				Add(t);
			}
		}
		/// <summary>
		/// Reads arproprinter children of the given node.
		/// </summary>
		public void FromXml(MelriNor.Xml.Node d) {
			MelriNor.Xml.NodeList nl = d.SelectNodes("arproprinter");
			foreach(MelriNor.Xml.Node n in nl) {
				RenterelPrinter t = new RenterelPrinter();
				t.FromXml(n);
				Add(t);
			}
		}

		/// <summary>
		/// Reads the generic items/item layout and builds a RenterelPrinter from each item element.
		/// </summary>
		public override void FromXmlItem(MelriNor.Xml.Document d) {
			MelriNor.Xml.NodeList nl = d.SelectNodes("items/item");
			foreach(MelriNor.Xml.Node n in nl) {
				RenterelPrinter t = new RenterelPrinter();
				t.FromXml(n);
				Add(t);
			}
		}
		#endregion
		#region IEnumerablePart

		/// <summary>
		/// Exposes the base enumeration as RenterelPrinter items; each cast happens as Current is
		/// read.
		/// </summary>
		public new IEnumerator<RenterelPrinter> GetEnumerator() {
			return new RenterelPrinterEnumerator(((IEnumerable<BaseEntity>)this).GetEnumerator());
		}
		System.Collections.IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>
		/// The non-generic Current hands back the element uncast, while the typed Current casts and
		/// so can throw on a foreign entity.
		/// </summary>
		private class RenterelPrinterEnumerator : IEnumerator<RenterelPrinter> {
			IEnumerator<BaseEntity> enumerator;

			public RenterelPrinterEnumerator(IEnumerator<BaseEntity> enumerator) { this.enumerator = enumerator; }

			public RenterelPrinter Current { get { return (RenterelPrinter)(BaseEntity)enumerator.Current; } }

			public void Dispose() { enumerator.Dispose(); }

			Object System.Collections.IEnumerator.Current { get { return enumerator.Current; } }

			public bool MoveNext() { return enumerator.MoveNext(); }

			public void Reset() { enumerator.Reset(); }
		}
		#endregion
	}
}

/*
 * Keeps Template entities in the inherited list g and gives typed access: indexer, adding,
 * insertion, lookup by id, index search and a typed enumerator. The XML methods write each
 * template as a <template> element under a collection tag. They read templates back from three
 * node paths, appending to whatever the collection already holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
    [Serializable]
	public class TemplateCollection : BaseEntityCollection, IEnumerable<Template>
	{
		#region Constructors

        public TemplateCollection()
            : base()
        {
        }

        /// <summary>
        /// Each id becomes a Template that holds only that id; its other fields stay at their
        /// defaults.
        /// </summary>
        public TemplateCollection(IntCollection ids)
            : this()
        {
            foreach (int i in ids)
            {
                g.Add(new Template(i));
            }
        }

        public TemplateCollection(Template item)
			: this()
		{
			Add(new Template[]{item});
		}

		#endregion		
	
		#region Properties

		public Template this[int index]
		{
			get {return (Template)g[index];}
			set {g[index] = value;}
		}

		#endregion
	
		#region Methods
		private void Add(params BaseEntity[] items)
		{
			base.Add(items);
		}

		/// <summary>
		/// A null array and null entries are skipped, so Add(null, t) adds one item.
		/// </summary>
		public void Add(params Template[] items)
		{
			if (items != null)
			{
                foreach (Template i in items)
				{
					if (i != null)
					{
						g.Add(i);
					}
				}
			}
        }

        private void Add(BaseEntityCollection collection)
        {
            base.Add(collection);
        }

        /// <summary>
        /// Items are added by reference through the typed enumerator, not copied.
        /// </summary>
        public void Add(TemplateCollection collection)
        {
            if (collection != null)
            {
                foreach (Template item in collection)
                {
                    this.Add(item);
                }
            }
        }

        public void Insert(int position, Template item)
        {
            g.Insert(position, item);
        }

        /// <summary>
        /// If base.Find returns null, the cast keeps it null.
        /// </summary>
        public Template Find(int id)
        {
            return (Template)base.Find(id);
        }

        public int IndexOf(Template item)
        {
            return g.IndexOf(item);
        }

        public int IndexOf(Template item, int index)
        {
            return g.IndexOf(item, index);
        }

        public int IndexOf(Template item, int index, int count)
        {
            return g.IndexOf(item, index, count);
        }


		#endregion
	
		#region Xml
		/// <summary>
		/// Xml representatie van item
		/// </summary>
		/// <returns>String met XML wat achtereenvolgens alle instanties bevat met tag [tag]</returns>
		public override string ToXml()
		{
			return ToXml("templates");
		}

        /// <summary>
        /// With a root, a tag element is appended to it, each template is written inside, and the
        /// whole root's outer XML is returned. Without a root, the tag wraps the concatenated
        /// template strings.
        /// </summary>
        public override string ToXml(string tag, Node root)
        {
			if (root != null)
			{
				Node collections = root.AppendChild(tag);
				foreach (Template item in this)
				{
					item.ToXml("template", collections);
				}
				return root.OuterXml;
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<" + tag + ">");
                foreach (BaseEntity item in this)
				{
					sb.Append(item.ToXml("template"));
				}
				sb.Append("</" + tag + ">");
				return sb.ToString();
			}
        }

        /// <summary>
        /// Reads every template under a templates root, such as
        /// &lt;templates&gt;&lt;template/&gt;&lt;/templates&gt;. Nothing is cleared first, so
        /// repeated calls append again.
        /// </summary>
        public override void FromXml(Document d)
		{
			foreach (Node collectionNode in d.SelectNodes("templates/template"))
			{
                Template item = new Template();
				item.FromXml(collectionNode);
				g.Add(item);
			}
		}

        /// <summary>
        /// Reads only the direct template children of d.
        /// </summary>
        public void FromXml(Node d)
        {
            foreach (Node collectionNode in d.SelectNodes("template"))
            {
                Template item = new Template();
                item.FromXml(collectionNode);
                g.Add(item);
            }
        }

        /// <summary>
        /// Turns each &lt;items&gt;&lt;item&gt; element into a Template.
        /// </summary>
        public override void FromXmlItem(Document d)
		{
			foreach (Node itemNode in d.SelectNodes("items/item"))
			{
				Template item = new Template();
				item.FromXml(itemNode);
				g.Add(item);
			}
		}
        #endregion

        #region IEnumerable<Template> Members

        /// <summary>
        /// Wraps g's enumerator and casts each element to Template as it is read.
        /// </summary>
        public new IEnumerator<Template> GetEnumerator()
        {
            return new TemplateEnumerator((IEnumerator<BaseEntity>)g.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Forwards every call to the wrapped enumerator; only the typed Current adds the cast.
        /// </summary>
        private class TemplateEnumerator : IEnumerator<Template>
        {
            #region Constructors

            private IEnumerator<BaseEntity> enumerator;
            public TemplateEnumerator(IEnumerator<BaseEntity> enumerator)
            {
                this.enumerator = enumerator;
            }
            #endregion

            #region IEnumerator<Template> Members

            public Template Current
            {
                get { return (Template)enumerator.Current; }
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                enumerator.Dispose();
            }

            #endregion

            #region IEnumerator Members

            object IEnumerator.Current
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

            #endregion
        }
    }
}

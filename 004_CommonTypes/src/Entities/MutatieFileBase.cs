/*
 * Abstract entity holding a file's Name and Source alongside the BaseEntity fields. Values arrive
 * through FromKeyValueCollection or FromXml and leave through FieldsToXml, all using the tags
 * "name" and "source", which the string indexer also answers. Clone depends on that agreement,
 * since it copies by writing XML and reading it back into a new MutatieFile.
 */
namespace CommonTypes.Entities
{
	using System;
	using System.Text;
	using MelriNor.Xml;
	using MelriNor.Data;	
	using CommonTypes.Format;
    using CommonTypes.Clauses;
	

	/// <summary>
	/// Summary description for clsMutatieFile.
	/// </summary>
	[Serializable]

	public abstract class MutatieFileBase : BaseEntity
	{
        public string Name;
        public string Source; // Physical path

        #region constructors

        protected MutatieFileBase()
            : base() { }
        
        protected MutatieFileBase(int id)
            : base(id) { }

        #endregion

		#region public methods

        /// <summary>
        /// A key that is present with a null value clears the field, while an absent key leaves it
        /// as it was; a present non-string value makes the cast throw InvalidCastException.
        /// </summary>
        public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
        {
            base.FromKeyValueCollection(data);
            if (data.ContainsKey("name"))
            {
                object r = data["name"];
                if (r != null)
                {
                    this.Name = (string)r;
                }
                else
                {
                    this.Name = null;
                }

            }
            if (data.ContainsKey("source"))
            {
                object r = data["source"];
                if (r != null)
                {
                    this.Source = (string)r;
                }
                else
                {
                    this.Source = null;
                }

            }
        }

        /// <summary>
        /// Wraps the fields in a mutatiefile element, the same tag MutatieFileCollection looks for
        /// when reading.
        /// </summary>
        public override string ToXml()
        {
            return ToXml("mutatiefile");
        }

		/// <summary>
		/// Null fields are left out in both modes. With a root node the fields are appended to it
		/// and its inner XML returned; without one they are concatenated as tagged strings.
		/// </summary>
		protected override string FieldsToXml(Node root)
		{
			if (root != null)
			{
				base.FieldsToXml(root);

                if (Name != null)
                {
                    root.AppendChild("name", Name);
                }
                if (Source != null)
                {
                    root.AppendChild("source", Source);
                }
				return root.InnerXml;
			}

            StringBuilder ss = new StringBuilder();
            ss.Append(base.FieldsToXml(root));
            
            if (Name != null)
            {
                ss.Append(MelriNor.Xml.Utils.TaggedXmlValue("name", Name));
            }
            if (Source != null)
            {
                ss.Append(MelriNor.Xml.Utils.TaggedXmlValue("source", Source));
            }
			return ss.ToString();
		}

        /// <summary>
        /// Does nothing for a null node; each field passes its current value as the second argument
        /// to GetText.
        /// </summary>
        public override void FromXml(Node n)
        {

            if (n != null)
            {
                base.FromXml(n);
                this.Name = n.GetText("name", this.Name);
                this.Source = n.GetText("source", this.Source);

            }
        }

        /// <summary>
        /// Copies by serializing to XML and parsing it back, so only what ToXml writes survives,
        /// and the copy is a MutatieFile even when this object is another subclass.
        /// </summary>
        public MutatieFile Clone()
        {
            Document doc = new Document(this.ToXml());

            MutatieFile tF = new MutatieFile();
            tF.FromXml(doc.Root);
            return tF;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Same constant text on every call; its property names match the name and source tags used
        /// by the indexer and the XML methods.
        /// </summary>
        public static string TableDef
        {
            get
            {

                const string ss =
@"<cte name=""mutatiefile"" classname=""MutatieFile"" tablename=""xxx"" systemstring=""source"" dlpointer=""Database"" nodl=""true"" nobl=""true"">
    <properties>
      <property name=""name"" classname=""Name"" type=""string"" intable=""false"" summary=""Bestandsnaan"" />
      <property name=""source"" classname=""Source"" type=""string"" intable=""false"" summary=""Bestandslocatie"" />
    </properties>
  </cte>
";
                return ss;
            }
        }

        public override object this[string entityName]
        {
            get
            {
                switch (entityName)
                {
                    case "name": return this.Name;
                    case "source": return this.Source;
                    default: return base[entityName];

                }
            }
        }

        /// <summary>
        /// Every tag maps to ClauseEntity.Always here; subclasses can override this.
        /// </summary>
        public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
        {
            return CommonTypes.Clauses.ClauseEntity.Always;
        }

        public override object this[CommonTypes.Clauses.ClauseEntity key]
        {
            get
            {
                return base[key];
            }
        }

        #endregion
	}

}

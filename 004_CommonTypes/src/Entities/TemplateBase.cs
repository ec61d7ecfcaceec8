/*
 * Holds the stored fields of a template (type, name, source, output targets and template XML) and
 * converts them between a key/value dictionary, XML, and lookup by name or by ClauseEntity.
 * FieldsToXml and FromXml use the same element names, and Clone depends on this to copy a template
 * through its XML form.
 */
#region Using Directives
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;

using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes.Clauses;
#endregion

namespace CommonTypes.Entities
{
    [Serializable]
    public abstract class TemplateBase : BaseEntity
    {
        #region Variables

        public TemplateType Type;
        public string Naam;
        
        // De source is de bron van deze template, bv DB:xyz of File:abc
        public string Source;

        // Target kan voor factuuropmaak worden gebruikt
        public StringCollection Target = new StringCollection();
		
		// Xml met template
		public string Xml;
				
		#endregion
		
		#region Constructors

		protected TemplateBase()
		{

		}

		protected TemplateBase(int id)
			: base(id)
		{
        }

        #endregion
	
		#region Methodes

		/// <summary>
		/// Absent keys leave their fields as they are, and a null type becomes Anders. Target is
		/// rebuilt from the value's ToString(), so any value type is accepted there, while the
		/// other keys need the exact cast type.
		/// </summary>
		public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
		{            
			base.FromKeyValueCollection(data);
			
			if (data.ContainsKey("type"))
			{
				object value = data["type"];
				Type = (value == null) ? (TemplateType.Anders) : ((TemplateType)value);
			}
			if (data.ContainsKey("naam"))
			{
				object value = data["naam"];
				Naam = (value == null) ? (null) : ((string)value);
			}
			if (data.ContainsKey("source"))
			{
				object value = data["source"];
				Source = (value == null) ? (null) : ((string)value);
			}
			if (data.ContainsKey("target"))
			{
				object value = data["target"];
				Target = (value == null) ? (null) : (new StringCollection(value.ToString()));
			}
			if (data.ContainsKey("xml"))
			{
				object value = data["xml"];
				Xml = (value == null) ? (null) : ((string)value);
			}
		}
		
		/// <summary>
		/// Xml representatie van item
		/// </summary>
		/// <returns>String met XML wat achtereenvolgens alle instanties bevat met tag [tag]</returns>
		public override string ToXml()
		{
			return ToXml("template");
		}
		
		/// <summary>
		/// Type is always written as its integer value and the other fields only when non-null.
		/// With a root the elements are appended and the root's inner XML is returned; otherwise a
		/// string is built.
		/// </summary>
		protected override string FieldsToXml(Node root)
		{
			if (root != null)
			{
				base.FieldsToXml(root);
				root.AppendChild("type", ((int)Type).ToString(CultureInfo.InvariantCulture));
				if (Naam != null) root.AppendChild("naam", Naam);
				if (Source != null) root.AppendChild("source", Source);
				if (Target != null) root.AppendChild("target", Target.ToString());
				if (Xml != null) root.AppendChild("xml", Xml);
				return root.InnerXml;
            }
			else
			{
				StringBuilder s = new StringBuilder();
				s.Append(base.FieldsToXml(root));
				s.Append(Utils.TaggedXmlValue("type", (int)Type));
				if (Naam != null) s.Append(Utils.TaggedXmlValue("naam", Naam));
				if (Source != null) s.Append(Utils.TaggedXmlValue("source", Source));
				if (Target != null) s.Append(Utils.TaggedXmlValue("target", Target));
				if (Xml != null) s.Append(Utils.TaggedXmlValue("xml", Xml));
				return s.ToString();
			}
		}

		/// <summary>
		/// Missing elements keep their current values, and a null node changes nothing.
		/// </summary>
		public override void FromXml(Node n)
		{
			if (n != null)
			{
				base.FromXml(n);
            	Type = (TemplateType)n.GetInt("type", (int)Type);
            	Naam = n.GetText("naam", Naam);
            	Source = n.GetText("source", Source);
				// The current Target's text is the default, so a node without a target element
				// keeps the existing targets. When Target is null, there is no default to pass.
				if (Target != null)
					Target = new StringCollection(n.GetText("target", Target.ToString()));
				else
					Target = new StringCollection(n.GetText("target"));
	            Xml = n.GetText("xml", Xml);
			}
		}

		/// <summary>
		/// Builds a new Template from this instance's XML, so Target is rebuilt from its text
		/// rather than shared.
		/// </summary>
		public Template Clone()
		{
			Document d = new Document(this.ToXml());
			Template ti = new Template();
			ti.FromXml(d.Root);
			return ti;
		}

		#endregion

        #region Static Properties

        /// <summary>
        /// Maps property names to fields, types and table storage; type and source are marked as
        /// not stored in the table.
        /// </summary>
        public static string TableDef
		{
			get
			{
				return @"<cte name=""template"" classname=""Template"" tablename=""templates"" systemstring=""source"" dlpointer=""Database"" nodl=""true"" nobl=""true"">
    <properties>
      <property name=""type"" classname=""Type"" type=""TemplateType"" intable=""false"" summary=""Template type"" />
      <property name=""naam"" classname=""Naam"" type=""string"" intable=""true"" summary=""Template naam"" />
      <property name=""source"" classname=""Source"" type=""string"" intable=""false"" summary=""Template bron, gegenereerd bij laden items... niet in DB"" />
      <property name=""target"" classname=""Target"" type=""StringCollection"" init=""true"" intable=""true"" summary=""Uitvoer type"" />
      <property name=""xml"" classname=""Xml"" type=""string"" intable=""true"" summary=""Template Xml"" />
    </properties>
  </cte>
";
            }
		}
		
		#endregion
		
		#region IEntity Members

		public override object this[string entityName]
		{
			get
			{
				// Names match case-sensitively, and unknown names go to the base indexer.
				switch (entityName)
				{
					case "type":
						return Type;
					case "naam":
						return Naam;
					case "source":
						return Source;
					case "target":
						return Target;
					case "xml":
						return Xml;
					default:
						return base[entityName];
				}
			}
		}

        /// <summary>
        /// Unknown tags, including "type" and "source" at this level, map to Always; Template adds
        /// those two.
        /// </summary>
        public virtual ClauseEntity GetClauseEntity(string tag)
        {
            switch (tag)
            {
                case "naam":
                    return ClauseEntity.Naam;
                case "target":
                    return ClauseEntity.Target;
                case "xml":
                    return ClauseEntity.Xml;
                default:
                    return ClauseEntity.Always;
            }
        }

        /// <summary>
        /// Only Naam, Target and Xml are answered here. Every other key, Type and Source included,
        /// goes to the base indexer.
        /// </summary>
        public override object this[ClauseEntity key]
        {
            get
            {
                switch (key)
                {
                    case ClauseEntity.Naam:
                        return this.Naam;
                    case ClauseEntity.Target:
                        return this.Target;
                    case ClauseEntity.Xml:
                        return this.Xml;
                    default:
                        return base[key];
                }
            }
        }

        #endregion
    }
}

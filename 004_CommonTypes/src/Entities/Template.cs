/*
 * Describes an output template identified by its Source string: the prefix of Source decides
 * SourceType, and Equals and GetHashCode compare Source ignoring case. On top of the base fields
 * it serializes SourceType, SubType and Attachment and converts between short type codes and
 * TemplateType. UpdateSource fills name, type, subtype and target from a <template> XML element.
 * BasicTemplateCheck accepts only templates whose Source has a recognized prefix.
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
    public class Template : TemplateBase
    {
        #region Variables

        // de attachment is de filenaam in de repo waar deze template een attachment van is
        // (er kunnen meerdere templates aan een attachment gekoppeld zijn)
        public string Attachment = null;

        #endregion

        #region ExternalProperties

        /// <summary>
        /// Ook beschikbaar: NULL = empty = everything
        /// </summary>
        public UniqueStringCollection Images = new UniqueStringCollection();

        public System.Exception LastException = null;

        // if true, the xmlnode verwijzing fout is
        public bool XMLError = false;

        // naast type, welk specifiek type output is dit, bv span factuur of nederlandse factuur? Default none
        public TemplateType SubType = TemplateType.None;

        #endregion

        #region Constructors

        public Template()
            : base()
        {

        }

        public Template(int id)
            : base(id)
        {
        }

        /// <summary>
        /// Only Source is set; SourceType and equality follow from it.
        /// </summary>
        public Template(string source)
            : base()
        {
            Source = source;
        }
        #endregion

        #region Methodes

        public override string ToString()
        {
            return Naam;
        }

        #region Parser

        /// <summary>
        /// Matching ignores case, so "FACT", "fact" and "f" all give Factuur, as do "cont" and
        /// "order". Null or an unknown code gives Anders.
        /// </summary>
        public static TemplateType TypeCodeToTemplateType(string typeCode)
        {
            if (typeCode != null)
            {
                switch (typeCode.ToLower(CultureInfo.InvariantCulture))
                {
                    case "art": return TemplateType.Artikelen;
                    case "cont": return TemplateType.Factuur;
                    case "d":
                    case "c":
                    case "dc": return TemplateType.DebCred;
                    case "f":
                    case "fact": return TemplateType.Factuur;
                    case "fo": return TemplateType.FactuurOverzicht;
                    case "order": return TemplateType.Factuur;
                    case "rap": return TemplateType.Rapport;
                    case "kaart": return TemplateType.Rekeningkaart;
                    case "schema": return TemplateType.Rekeningschema;
                    case "email": return TemplateType.Email;
                }
            }
            return TemplateType.Anders;
        }

        #endregion

        protected override string FieldsToXml(Node root)
        {
            if (root != null)
            {
                base.FieldsToXml(root);
                // SourceType is derived from Source and only written out; FromXml here does not
                // read it back.
                root.AppendChild("sourcetype", ((int)SourceType).ToString(CultureInfo.InvariantCulture));
                root.AppendChild("subtype", ((int)SubType).ToString(CultureInfo.InvariantCulture));
                root.AppendChild("attachment", Attachment);
                return root.InnerXml;
            }
            else
            {
                StringBuilder s = new StringBuilder();
                s.Append(base.FieldsToXml(root));
                s.Append(Utils.TaggedXmlValue("sourcetype", (int)SourceType));
                s.Append(Utils.TaggedXmlValue("subtype", (int)SubType));
                s.Append(Utils.TaggedXmlValue("attachment", Attachment));
                return s.ToString();
            }
        }

      	public override void FromXml(Node n)
		{
            // The base call comes first and already ignores a null node. SubType keeps its value
            // when the subtype element is absent.
            base.FromXml(n);
			if (n != null)
			{
	           	this.SubType = (TemplateType)n.GetInt("subtype", (int)this.SubType);
                // Attachment is read with no default, so its previous value is not kept.
                this.Attachment = n.GetText("attachment");
			}
		}

        /// <summary>
        /// Maps a type back to its long code, e.g. Factuur gives "fact", which
        /// TypeCodeToTemplateType turns back into Factuur. Types without a case here, such as None
        /// and Anders, give "anders".
        /// </summary>
        public static string TemplateTypeToTypeCode(TemplateType tt)
        {
            switch (tt)
            {
                case TemplateType.Artikelen: return "art";
                case TemplateType.DebCred: return "dc";
                case TemplateType.Factuur: return "fact";
                case TemplateType.FactuurOverzicht: return "fo";
                case TemplateType.Rapport: return "rap";
                case TemplateType.Rekeningkaart: return "kaart";
                case TemplateType.Rekeningschema: return "schema";
            }
            return "anders";
        }

        #endregion

        #region Properties

        public TemplateSource SourceType
        {
            get
            {
                TemplateSource st = TemplateSource.None;
                if (Source == null) return st;
                if (Source.StartsWith("file", StringComparison.OrdinalIgnoreCase))
                    st = TemplateSource.File;
                if (Source.StartsWith("DB.master", StringComparison.OrdinalIgnoreCase))
                    st = TemplateSource.MasterDB;
                if (Source.StartsWith("DB.admin", StringComparison.OrdinalIgnoreCase))
                    st = TemplateSource.AdminDB;
                if (Source.StartsWith("repo", StringComparison.OrdinalIgnoreCase))
                    st = TemplateSource.Repo;
                return st;
            }
        }

        #region Basic object implementation

        /// <summary>
        /// Two templates are equal when their Source strings match ignoring case, so "File:a"
        /// equals "FILE:A", and two templates with a null Source are also equal. GetHashCode uses
        /// the same comparer, so equal templates hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            Template t = obj as Template;
            return t != null && string.Equals(this.Source, t.Source, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (this.Source == null) ? (0) : (StringComparer.OrdinalIgnoreCase.GetHashCode(this.Source));
        }

        #endregion
        #endregion

        #region CDV & Source Methodes

        public bool IsSystem
        {
            get
            {
                if (Source == null) return false;
                if (Source.StartsWith("system://", StringComparison.OrdinalIgnoreCase))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// A parse failure raises XmlException, which is swallowed and leaves the template as it
        /// was.
        /// </summary>
        public void UpdateSource(string xml, string defaultTarget)
        {
            try
            {
                Document d = new Document(xml);
                UpdateSource(d.SelectSingleNode("template"), defaultTarget);
            }
            catch (XmlException)
            {
            }
        }

        /// <summary>
        /// Name and type are always overwritten from the attributes, while subtype changes only
        /// when its attribute is non-empty. Subtype uses the same code table, so subtype="fact"
        /// gives Factuur. Target comes from the target attribute, or from defaultTarget when it is
        /// absent.
        /// </summary>
        public virtual void UpdateSource(Node template, string defaultTarget)
        {
            this.Naam = template.GetAttribute("name");
            this.Type = TypeCodeToTemplateType(template.GetAttribute("type"));
            if (template.GetAttribute("subtype").Length > 0)
                this.SubType = TypeCodeToTemplateType(template.GetAttribute("subtype"));
            this.Target = new StringCollection(template.GetText("@target", defaultTarget));
        }

        /// <summary>
        /// Adds source and type to the tags known by TemplateBase; other tags fall through to it.
        /// </summary>
        public override ClauseEntity GetClauseEntity(string tag)
        {
            switch (tag)
            {
                case "source":
                    return ClauseEntity.Source;
                case "type":
                    return ClauseEntity.Type;
                default:
                    return base.GetClauseEntity(tag);
            }
        }

        #endregion

        #region static methodes

        /// <summary>
        /// A template passes only when it is non-null and its Source has one of the prefixes that
        /// SourceType recognizes.
        /// </summary>
        public static bool BasicTemplateCheck(Template t)
        {
            if (t == null)
                return false;
            if (t.SourceType == TemplateSource.None)
                return false;
            if (t.Source == null)
                return false;
            if (t.Source.Length == 0)
                return false;
            return true;
        }

        #endregion
    }
}

/*
 * Converts a printer record between a case-insensitive key/value dictionary, XML, and lookups by
 * string tag or ClauseEntity. FieldsToXml writes the base fields first. It then writes naam,
 * windowsname and settings only when they are non-null, writes deleted every time, and ends with
 * the arprosettings document. FromXml reads the same tags back, and Clone relies on that round
 * trip through ToXml. TableDef describes the same five properties for the table schema.
 */
using System;
using System.Globalization;
using System.Text;
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes.Clauses;

namespace CommonTypes.Entities
{
	/// <summary>
	/// A printer definition with its Windows printer name and settings.
	/// </summary>
	[Serializable]
	public abstract class RenterelPrinterBase : BaseEntity
	{ 
        public string Naam; // Printernaam.
        public string WindowsName; // Printernaam in de Windows omgeving.
        public string Settings; // Printersettings.
        public int Deleted;
        /// <summary>
        /// Starts as an empty arprosettings document, so a new printer serializes with an empty
        /// element. FromXml replaces it only when the node has that child.
        /// </summary>
        public Document RenterelSettings = new Document("<arprosettings />");
        
        protected RenterelPrinterBase() { }

        protected RenterelPrinterBase(int id) : base(id) { }

		public override void FromKeyValueCollection(CaseInsensitiveDictionary<Object> data)
		{
			base.FromKeyValueCollection(data);
			// Each key is applied only when present, so keys missing from data leave their field
			// unchanged. A present key with a null value clears the field, and a non-string value
			// makes the cast throw.
			if (data.ContainsKey("naam")) { var o = data["naam"]; if (o != null) Naam = (string)o; else Naam = null; }
			if (data.ContainsKey("windowsname")) { var o = data["windowsname"]; if (o != null) WindowsName = (string)o; else WindowsName = null; }
			if (data.ContainsKey("settings")) { var o = data["settings"]; if (o != null) Settings = (string)o; else Settings = null; }
			// A null deleted value resets to 0. A boxed value of any type other than int makes the
			// unboxing cast throw.
			if (data.ContainsKey("deleted")) { var o = data["deleted"]; if (o != null) Deleted = (int)o; else Deleted = 0; }
            // A null value sets RenterelSettings to null, so ToXml then writes no <arprosettings>
            // element at all and the initial empty document is lost.
            if (data.ContainsKey("arprosettings")) { var o = data["arprosettings"]; if (o != null) RenterelSettings = (Document)o; else RenterelSettings = null; }
		}

		public override string ToXml()
		{
			return ToXml("arproprinter");
		}

		/// <summary>
		/// With a root node, children are appended to it and its InnerXml is returned. With null,
		/// the same fields are concatenated as tagged strings in the same order.
		/// </summary>
		protected override string FieldsToXml(MelriNor.Xml.Node root)
		{
			if (root != null)
			{
                base.FieldsToXml(root);
                if (Naam!=null) root.AppendChild("naam", Naam);
                if (WindowsName != null) root.AppendChild("windowsname", WindowsName);
                if (Settings != null) root.AppendChild("settings", Settings);
                // Invariant culture keeps the number's text the same on every locale, so a value
                // such as -1 reads back unchanged.
                root.AppendChild("deleted", Deleted.ToString(CultureInfo.InvariantCulture));
                // The settings root is imported into root's owner document before appending, and
                // deep set to true brings its whole subtree along.
                if (RenterelSettings != null) root.AppendChild(root.OwnerDocument.ImportNode(RenterelSettings.Root, true));
				return root.InnerXml;
			} else {
				StringBuilder s = new StringBuilder();
                s.Append(base.FieldsToXml(root));
                if (Naam != null) s.Append(Utils.TaggedXmlValue("naam", Naam));
                if (WindowsName != null) s.Append(Utils.TaggedXmlValue("windowsname", WindowsName));
                if (Settings != null) s.Append(Utils.TaggedXmlValue("settings", Settings));
                s.Append(Utils.TaggedXmlValue("deleted", Deleted));
                if (RenterelSettings != null) s.Append(RenterelSettings.OuterXml);
				return s.ToString();
			}
		}

		public override void FromXml(Node n)
		{
			if (n != null)
			{
				base.FromXml(n);
				// Each getter receives the current value as its fallback, so a missing tag leaves
				// that field as it was.
				Naam = n.GetText("naam", Naam);
                WindowsName = n.GetText("windowsname", WindowsName);
                Settings = n.GetText("settings", Settings);
                Deleted = n.GetInt("deleted", Deleted);
                Node nodeSettings = n.SelectSingleNode("arprosettings");
                // Reparsing the child's OuterXml gives a separate Document. If there is no child,
                // RenterelSettings keeps its previous value, even null.
                if (nodeSettings != null) RenterelSettings = new Document(nodeSettings.OuterXml);
            }
		}

		public RenterelPrinter Clone()
		{
			// Always creates an RenterelPrinter, whatever the runtime type of this instance.
			RenterelPrinter printer = new RenterelPrinter();
            // The ToXml/FromXml round trip copies base fields too. Null strings are omitted and so
            // stay null on the new instance, and the settings are reparsed into a new Document
            // rather than shared.
            Document xml = new Document(this.ToXml());
            printer.FromXml(xml.Root);
            return printer;
		}

        public static string TableDef
        {
            get
            {
                // Declares naam as unique and arprosettings as a Document property with init set.
                return "<cte name=\"arproprinter\" classname=\"RenterelPrinter\" systemstring=\"ID\" dlpointer=\"Master\">\r\n    <properties>\r\n      <property name=\"naam\" classname=\"Naam\" type=\"string\" intable=\"true\" summary=\"Printer naam\" unique=\"true\" />\r\n      <property name=\"windowsname\" classname=\"WindowsName\" type=\"string\" intable=\"true\" summary=\"Windows Printer naam\" />\r\n      <property name=\"settings\" classname=\"Settings\" type=\"string\" intable=\"true\" summary=\"Printer Settings\" />\r\n      <property name=\"deleted\" classname=\"Deleted\" type=\"int\" intable=\"true\" summary=\"Delete status\" />\r\n      <property name=\"arprosettings\" classname=\"RenterelSettings\" type=\"Document\" intable=\"true\" summary=\"Renterel specifieke instellingen\" init=\"true\" />\r\n    </properties>\r\n  </cte>\r\n";
            }
        }

        public override object this[string entityName]
        {
            get
            {
                // Names are matched case-sensitively here, unlike the dictionary lookups, and
                // unknown names fall through to the base indexer.
                switch (entityName)
                {
                    case "naam": return Naam;
                    case "windowsname": return WindowsName;
                    case "settings": return Settings;
                    case "deleted": return Deleted;
                    case "arprosettings": return RenterelSettings;
                    default: return base[entityName];
                }
            }
        }

        public virtual ClauseEntity GetClauseEntity(string tag)
        {
            // Any tag not listed here, base fields included, yields ClauseEntity.Always instead of
            // deferring to a base method.
            switch (tag)
            {
                case "naam": return ClauseEntity.Naam;
                case "windowsname": return ClauseEntity.WindowsName;
                case "settings": return ClauseEntity.Settings;
                case "deleted": return ClauseEntity.Deleted;
                case "arprosettings": return ClauseEntity.RenterelSettings;
                default: return ClauseEntity.Always;
            }
        }

        public override object this[ClauseEntity key]
        {
            get
            {
                // Reverses GetClauseEntity for these five fields, and other keys go to the base
                // indexer.
                switch (key)
                {
                    case ClauseEntity.Naam: return Naam;
                    case ClauseEntity.WindowsName: return WindowsName;
                    case ClauseEntity.Settings: return Settings;
                    case ClauseEntity.Deleted: return Deleted;
                    case ClauseEntity.RenterelSettings: return RenterelSettings;			
                    default: return base[key];
                }
            }
        }
    }
}

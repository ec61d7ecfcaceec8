/*
 * Maps an address record between three shapes: a key/value row from a data source, an XML
 * fragment, and lookups by tag or by ClauseEntity key. FromKeyValueCollection and FromXml each
 * call the base class first and then fill the thirteen address fields, from naam1 through type.
 * FieldsToXml writes those fields back after the base fields. The same lowercase tags must
 * therefore stay in step across the row keys, the XML tags, both indexers, GetClauseEntity and
 * TableDef. Clone depends on that agreement, because it copies by writing XML and reading it back
 * into a new Adres.
 */
using System;
using System.Text;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;

namespace CommonTypes.Entities {
    [Serializable]
	public abstract class AdresBase : BaseEntity {
        public string Naam1;
		public string Naam2;
		public string Adres;
		public string Postcode;
		public string Plaats;
		public string Staat;
		public string Land;
		public string Tel;
		public string Fax;
		public string Mail;
		public string Format;
		/// <summary>
		/// Integer columns; unlike the string fields they never hold null, and a null row value is
		/// read as 0.
		/// </summary>
		public Int32 Deleted;
		public Int32 Type;
		/// <summary>
		/// Modified and Created are returned by the string indexer, but this class's row and XML
		/// methods leave them untouched.
		/// </summary>
		public DateTime Modified;
        public DateTime Created;

		#region Constructors
		protected AdresBase() : base() { ; }
		protected AdresBase(Int32 id) : base(id) { ; }
		#endregion


		#region OdbcDataFields
		/// <summary>
		/// Applies only the keys present in data, so a partial row updates just those fields and
		/// leaves the rest as they were. A key that is present with a null value clears a string
		/// field to null. Each value is cast directly, so a column that arrives as anything but a
		/// string throws InvalidCastException; for deleted and type, anything but a boxed int
		/// throws.
		/// </summary>
		public override void FromKeyValueCollection(MelriNor.Data.CaseInsensitiveDictionary<object> data) {
			base.FromKeyValueCollection(data);

            if (data.ContainsKey("naam1")) {
                object v = data["naam1"];
                Naam1 = v == null ? null : (string)v;
            }

            if (data.ContainsKey("naam2")) {
                object v = data["naam2"];
                Naam2 = v == null ? null : (string)v;
            }

            if (data.ContainsKey("adres")) {
                object v = data["adres"];
                Adres = v == null ? null : (string)v;
            }

            if (data.ContainsKey("postcode")) {
                object v = data["postcode"];
                Postcode = v == null ? null : (string)v;
            }

            if (data.ContainsKey("plaats")) {
                object v = data["plaats"];
                Plaats = v == null ? null : (string)v;
            }

            if (data.ContainsKey("staat")) {
                object v = data["staat"];
                Staat = v == null ? null : (string)v;
            }

            if (data.ContainsKey("land")) {
                object v = data["land"];
                Land = v == null ? null : (string)v;
            }

            if (data.ContainsKey("tel")) {
                object v = data["tel"];
                Tel = v == null ? null : (string)v;
            }

            if (data.ContainsKey("fax")) {
                object v = data["fax"];
                Fax = v == null ? null : (string)v;
            }

            if (data.ContainsKey("mail")) {
                object v = data["mail"];
                Mail = v == null ? null : (string)v;
            }

            if (data.ContainsKey("format")) {
                object v = data["format"];
                Format = v == null ? null : (string)v;
            }

            if (data.ContainsKey("deleted")) {
                object v = data["deleted"];
                // A null deleted value becomes 0 rather than reaching the unboxing cast, which
                // would throw; type below does the same.
                Deleted = v == null ? 0 : (int)v;
            }

            if (data.ContainsKey("type")) {
                object v = data["type"];
                Type = v == null ? 0 : (int)v;
            }
		}

		#endregion

		#region XmlOutput
		/// <summary>
		/// The element name "adres" matches the name attribute in TableDef.
		/// </summary>
		public override string ToXml() { return ToXml("adres"); }
		/// <summary>
		/// Two output paths with the same content. Given a node, it appends child elements and
		/// returns that node's InnerXml. Given null, it builds the markup as a string through
		/// TaggedXmlValue. Both emit the base fields first and skip null string fields entirely.
		/// Both always emit deleted and type, so an object whose strings are all null still yields
		/// deleted and type entries of 0.
		/// </summary>
		protected override string FieldsToXml(MelriNor.Xml.Node root) {
			if(root != null) {
				base.FieldsToXml(root);

                if (Naam1 != null) root.AppendChild("naam1", Naam1);
                if (Naam2 != null) root.AppendChild("naam2", Naam2);
                if (Adres != null) root.AppendChild("adres", Adres);
                if (Postcode != null) root.AppendChild("postcode", Postcode);
                if (Plaats != null) root.AppendChild("plaats", Plaats);
                if (Staat != null) root.AppendChild("staat", Staat);
                if (Land != null) root.AppendChild("land", Land);
                if (Tel != null) root.AppendChild("tel", Tel);
                if (Fax != null) root.AppendChild("fax", Fax);
                if (Mail != null) root.AppendChild("mail", Mail);
                if (Format != null) root.AppendChild("format", Format);
                // Invariant culture keeps the integer digits the same whatever the current thread
                // culture is.
                root.AppendChild("deleted", Deleted.ToString(System.Globalization.CultureInfo.InvariantCulture));
                root.AppendChild("type", Type.ToString(System.Globalization.CultureInfo.InvariantCulture));

				// Returns all inner markup of root, including the base fields and anything already
				// under it, not only what this method appended.
				return root.InnerXml;
			} else {
				StringBuilder sb = new StringBuilder();
				sb.Append(base.FieldsToXml(root));

                if (Naam1 != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("naam1", Naam1));
                if (Naam2 != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("naam2", Naam2));
                if (Adres != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("adres", Adres));
                if (Postcode != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("postcode", Postcode));
                if (Plaats != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("plaats", Plaats));
                if (Staat != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("staat", Staat));
                if (Land != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("land", Land));
                if (Tel != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("tel", Tel));
                if (Fax != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("fax", Fax));
                if (Mail != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("mail", Mail));
                if (Format != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("format", Format));
                // On this path the integer overload of TaggedXmlValue does the formatting, whereas
                // the node path formats with invariant culture itself.
                sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("deleted", Deleted));
                sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("type", Type));

				return sb.ToString();
			}
		}
		#endregion

		#region XmlInput
		/// <summary>
		/// A null node is ignored and the object stays unchanged. Each read passes the field's
		/// current value as the default, so tags missing from the XML keep what the object already
		/// held, and a partial fragment overlays only the fields it contains.
		/// </summary>
		public override void FromXml(MelriNor.Xml.Node n) {
			if(n != null) {
				base.FromXml(n);

                Naam1 = n.GetText("naam1", Naam1);
                Naam2 = n.GetText("naam2", Naam2);
                Adres = n.GetText("adres", Adres);
                Postcode = n.GetText("postcode", Postcode);
                Plaats = n.GetText("plaats", Plaats);
                Staat = n.GetText("staat", Staat);
                Land = n.GetText("land", Land);
                Tel = n.GetText("tel", Tel);
                Fax = n.GetText("fax", Fax);
                Mail = n.GetText("mail", Mail);
                Format = n.GetText("format", Format);
                Deleted = n.GetInt("deleted",Deleted);
                Type = n.GetInt("type",Type);
            }
		}
        /// <summary>
        /// Copies by serializing with ToXml and parsing the result into a fresh Adres, so only
        /// values that survive the XML round trip are carried over. Null strings stay null, because
        /// they are omitted on output and the new object starts with null. Modified and Created are
        /// not written by this class. Every subclass clones to the concrete type Adres, whatever
        /// its own type is.
        /// </summary>
        public Adres Clone() {
			MelriNor.Xml.Document d = new MelriNor.Xml.Document(ToXml());
			Adres o = new Adres();
			o.FromXml(d.Root);
			return o;

        }
        #endregion

        #region TableDef
        /// <summary>
        /// Each property name must equal the tag used by the row reader, the XML methods and the
        /// indexers, and each classname must equal the field name, since every one of those methods
        /// lists the same thirteen names by hand. The summary for type records the meanings of the
        /// values 1 and 2.
        /// </summary>
        public static string TableDef {
               get {
                    return
                        @"<cte name=""adres"" classname=""Adres"" tablename=""adres"" systemstring=""ID"" timestamp=""true"" dlpointer=""Administratie"">
    <properties>
      <property name=""naam1"" classname=""Naam1"" type=""string"" intable=""true"" summary=""Naam"" />
      <property name=""naam2"" classname=""Naam2"" type=""string"" intable=""true"" summary=""Naam"" />
      <property name=""adres"" classname=""Adres"" type=""string"" intable=""true"" summary=""Adres"" />
      <property name=""postcode"" classname=""Postcode"" type=""string"" intable=""true"" summary=""Postcode"" />
      <property name=""plaats"" classname=""Plaats"" type=""string"" intable=""true"" summary=""PLaats"" />
      <property name=""staat"" classname=""Staat"" type=""string"" intable=""true"" summary=""Staat"" />
      <property name=""land"" classname=""Land"" type=""string"" intable=""true"" summary=""Land"" />
      <property name=""tel"" classname=""Tel"" type=""string"" intable=""true"" summary=""Telefoon"" />
      <property name=""fax"" classname=""Fax"" type=""string"" intable=""true"" summary=""Fax"" />
      <property name=""mail"" classname=""Mail"" type=""string"" intable=""true"" summary=""Email"" />
      <property name=""format"" classname=""Format"" type=""string"" intable=""true"" summary=""Adres format"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""type"" classname=""Type"" type=""int"" intable=""true"" summary=""2=debcred, 1=factuur"" />
    </properties>
  </cte>
";
                }
            }
        #endregion

        #region OperatorOverloads
        /// <summary>
        /// Returns the field for an exact lowercase tag and passes any other name to the base
        /// indexer. Matching is case-sensitive, so "Naam1" falls through to the base. Int and
        /// DateTime fields come back boxed.
        /// </summary>
        public override object this[string entityName] {
		    get {
		        switch(entityName) {
                    case "naam1": return this.Naam1;
                    case "naam2": return this.Naam2;
                    case "adres": return this.Adres;
                    case "postcode": return this.Postcode;
                    case "plaats": return this.Plaats;
                    case "staat": return this.Staat;
                    case "land": return this.Land;
                    case "tel": return this.Tel;
                    case "fax": return this.Fax;
                    case "mail": return this.Mail;
                    case "format": return this.Format;
                    case "deleted": return this.Deleted;
                    case "type": return this.Type;
                    case "modified": return this.Modified;
                    case "created": return this.Created;

		        	default:
		        		return base[entityName];
		        }
            }
        }
        #endregion

        #region ClauseEntityOverloads
        /// <summary>
        /// Maps a tag to its ClauseEntity key, the reverse of the enum indexer below. An unknown
        /// tag yields ClauseEntity.Always instead of throwing.
        /// </summary>
        virtual public CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag) {
           switch(tag) {
                case "naam1": return CommonTypes.Clauses.ClauseEntity.Naam1;
                case "naam2": return CommonTypes.Clauses.ClauseEntity.Naam2;
                case "adres": return CommonTypes.Clauses.ClauseEntity.Adres;
                case "postcode": return CommonTypes.Clauses.ClauseEntity.Postcode;
                case "plaats": return CommonTypes.Clauses.ClauseEntity.Plaats;
                case "staat": return CommonTypes.Clauses.ClauseEntity.Staat;
                case "land": return CommonTypes.Clauses.ClauseEntity.Land;
                case "tel": return CommonTypes.Clauses.ClauseEntity.Tel;
                case "fax": return CommonTypes.Clauses.ClauseEntity.Fax;
                case "mail": return CommonTypes.Clauses.ClauseEntity.Mail;
                case "format": return CommonTypes.Clauses.ClauseEntity.Format;
                case "deleted": return CommonTypes.Clauses.ClauseEntity.Deleted;
                case "type": return CommonTypes.Clauses.ClauseEntity.Type;

                default: return CommonTypes.Clauses.ClauseEntity.Always;
			}
        }

        /// <summary>
        /// Reads a field by ClauseEntity key, and keys not listed go to the base indexer. Unlike
        /// the string indexer, it has no case for Modified or Created.
        /// </summary>
        public override object this[CommonTypes.Clauses.ClauseEntity key] {
            get {
                switch(key) {
                    
                    case  CommonTypes.Clauses.ClauseEntity.Naam1: return this.Naam1;
                    case  CommonTypes.Clauses.ClauseEntity.Naam2: return this.Naam2;
                    case  CommonTypes.Clauses.ClauseEntity.Adres: return this.Adres;
                    case  CommonTypes.Clauses.ClauseEntity.Postcode: return this.Postcode;
                    case  CommonTypes.Clauses.ClauseEntity.Plaats: return this.Plaats;
                    case  CommonTypes.Clauses.ClauseEntity.Staat: return this.Staat;
                    case  CommonTypes.Clauses.ClauseEntity.Land: return this.Land;
                    case  CommonTypes.Clauses.ClauseEntity.Tel: return this.Tel;
                    case  CommonTypes.Clauses.ClauseEntity.Fax: return this.Fax;
                    case  CommonTypes.Clauses.ClauseEntity.Mail: return this.Mail;
                    case  CommonTypes.Clauses.ClauseEntity.Format: return this.Format;
                    case  CommonTypes.Clauses.ClauseEntity.Deleted: return this.Deleted;
                    case  CommonTypes.Clauses.ClauseEntity.Type: return this.Type;
                    default: return base[key];
                }
            }
        }

        #endregion


    }
}

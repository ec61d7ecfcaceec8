/*
 * Holds one instance record: Guid, IP, Port and a last-poll time. It converts that record between
 * a key/value row, XML under the "arproinstance" tag, and lookups by tag or ClauseEntity key. Each
 * reader fills the base fields first and then this class's fields, and the writer emits base
 * fields first. LastPoll starts as the current local time and falls back to the time of the call
 * when a row holds null. Clone copies through an XML round trip into a new RenterelInstance.
 */
using System;
using System.Text;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;

namespace CommonTypes.Entities {
    [Serializable]
	public abstract class RenterelInstanceBase : BaseEntity {
        public string Guid;
		public string IP;
		public string Port;
        /// <summary>
        /// Set when the object is constructed, so a new object reports its creation time until a
        /// row or XML replaces LastPoll.
        /// </summary>
        public System.DateTime LastPoll = System.DateTime.Now;
		public DateTime Modified;
        public DateTime Created;

		#region Constructors
		protected RenterelInstanceBase() : base() { ; }
		protected RenterelInstanceBase(Int32 id) : base(id) { ; }
		#endregion


		#region OdbcDataFields
		/// <summary>
		/// Only keys present in data are applied, and a present null clears a string field. Port is
		/// held as text, so the row must supply it as a string or the cast throws
		/// InvalidCastException.
		/// </summary>
		public override void FromKeyValueCollection(MelriNor.Data.CaseInsensitiveDictionary<object> data) {
			base.FromKeyValueCollection(data);

            if (data.ContainsKey("guid")) {
                object v = data["guid"];
                Guid = v == null ? null : (string)v;
            }

            if (data.ContainsKey("ip")) {
                object v = data["ip"];
                IP = v == null ? null : (string)v;
            }

            if (data.ContainsKey("port")) {
                object v = data["port"];
                Port = v == null ? null : (string)v;
            }

            if (data.ContainsKey("lastpoll")) {
                object v = data["lastpoll"];
                // A null lastpoll becomes the time of this call, not the construction time, so
                // reloading a row with no poll time moves LastPoll forward.
                LastPoll = v == null ? System.DateTime.Now : (System.DateTime)v;
            }

		}

		#endregion

		#region XmlOutput
		/// <summary>
		/// "arproinstance" matches TableDef's name attribute and the element name the collection
		/// writes and reads for each item.
		/// </summary>
		public override string ToXml() { return ToXml("arproinstance"); }
		/// <summary>
		/// With a node, appends children and returns its InnerXml; with null, builds the markup as
		/// a string. Null strings are omitted, while lastpoll is always written through
		/// DateTimeToXmlDate.
		/// </summary>
		protected override string FieldsToXml(MelriNor.Xml.Node root) {
			if(root != null) {
				base.FieldsToXml(root);

                if (Guid != null) root.AppendChild("guid", Guid);
                if (IP != null) root.AppendChild("ip", IP);
                if (Port != null) root.AppendChild("port", Port);
                root.AppendChild("lastpoll", MelriNor.Xml.Utils.DateTimeToXmlDate(LastPoll));

				return root.InnerXml;
			} else {
				StringBuilder sb = new StringBuilder();
				sb.Append(base.FieldsToXml(root));

                if (Guid != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("guid", Guid));
                if (IP != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("ip", IP));
                if (Port != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("port", Port));
                sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("lastpoll", MelriNor.Xml.Utils.DateTimeToXmlDate(LastPoll)));

				return sb.ToString();
			}
		}
		#endregion

		#region XmlInput
		/// <summary>
		/// A null node leaves the object unchanged. Missing string tags keep their current values.
		/// Lastpoll is read only when its element exists, because FromXmlDate receives the element
		/// text directly and has no fallback.
		/// </summary>
		public override void FromXml(MelriNor.Xml.Node n) {
			if(n != null) {
				base.FromXml(n);

                Guid = n.GetText("guid", Guid);
                IP = n.GetText("ip", IP);
                Port = n.GetText("port", Port);
                if(n.SelectSingleNode("lastpoll") != null) {
                    LastPoll = MelriNor.Conversions.FromXmlDate(n.GetText("lastpoll"));
                }
            }
		}
        /// <summary>
        /// Copies through ToXml and FromXml into a new RenterelInstance. The copy's LastPoll is
        /// therefore whatever FromXmlDate parses back from the text that DateTimeToXmlDate wrote.
        /// </summary>
        public RenterelInstance Clone() {
			MelriNor.Xml.Document d = new MelriNor.Xml.Document(ToXml());
			RenterelInstance o = new RenterelInstance();
			o.FromXml(d.Root);
			return o;

        }
        #endregion

        #region TableDef
        /// <summary>
        /// The table is named RenterelInstance with a capital, while the element name is lowercase.
        /// Each property name must match the row key, the XML tag and the indexers.
        /// </summary>
        public static string TableDef {
               get {
                    return
                        @"<cte name=""arproinstance"" classname=""RenterelInstance"" systemstring=""ID"" tablename=""RenterelInstance"" timestamp=""true"" directdelete=""true"">
    <properties>
      <property name=""guid"" classname=""Guid"" type=""string"" intable=""true"" summary=""Instance GUID"" />
      <property name=""ip"" classname=""IP"" type=""string"" intable=""true"" summary=""Instance IP"" />
      <property name=""port"" classname=""Port"" type=""string"" intable=""true"" summary=""Instance Port"" />
      <property name=""lastpoll"" classname=""LastPoll"" type=""System.DateTime"" intable=""true"" summary=""Laatste poll tijd"" />
    </properties>
  </cte>
";
                }
            }
        #endregion

        #region OperatorOverloads
        /// <summary>
        /// Only exact lowercase tags match; any other name, including a differently cased one, goes
        /// to the base indexer.
        /// </summary>
        public override object this[string entityName] {
		    get {
		        switch(entityName) {
                    case "guid": return this.Guid;
                    case "ip": return this.IP;
                    case "port": return this.Port;
                    case "lastpoll": return this.LastPoll;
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
        /// Unknown tags map to ClauseEntity.Always rather than throwing.
        /// </summary>
        virtual public CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag) {
           switch(tag) {
                case "guid": return CommonTypes.Clauses.ClauseEntity.Guid;
                case "ip": return CommonTypes.Clauses.ClauseEntity.IP;
                case "port": return CommonTypes.Clauses.ClauseEntity.Port;
                case "lastpoll": return CommonTypes.Clauses.ClauseEntity.LastPoll;

                default: return CommonTypes.Clauses.ClauseEntity.Always;
			}
        }

        /// <summary>
        /// Modified and Created have no case here, so those keys reach the base indexer.
        /// </summary>
        public override object this[CommonTypes.Clauses.ClauseEntity key] {
            get {
                switch(key) {
                    
                    case  CommonTypes.Clauses.ClauseEntity.Guid: return this.Guid;
                    case  CommonTypes.Clauses.ClauseEntity.IP: return this.IP;
                    case  CommonTypes.Clauses.ClauseEntity.Port: return this.Port;
                    case  CommonTypes.Clauses.ClauseEntity.LastPoll: return this.LastPoll;
                    default: return base[key];
                }
            }
        }

        #endregion


    }
}

/*
 * Holds one imported shop record (codes, status, target table, timestamp and a free-form XML
 * document) and moves it between three forms: a case-insensitive key/value dictionary, XML text or
 * nodes, and lookup by name or by ClauseEntity. FieldsToXml writes the fields and FromXml reads
 * them back under the same element names, and Clone depends on that pair matching to copy a
 * record. GetClauseEntity turns an element name into the ClauseEntity that the second indexer
 * accepts.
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
    public abstract class ShopDataBase : BaseEntity
    {
        #region Variables

        public string CBoID;
        public string NewCBoID;
        public string DebCode;
        public int Status;
        public string Table;
        /// <summary>
        /// Starts as an empty &lt;data /&gt; document, so a fresh record serializes a data element,
        /// which FromXml finds by that name.
        /// </summary>
        public Document Data = new Document("<data />");
        /// <summary>
        /// Defaults to the time the object was constructed; FromKeyValueCollection also falls back
        /// to the current time when the value is null.
        /// </summary>
        public DateTime Date = DateTime.Now;

        #endregion

        #region Constructors

        protected ShopDataBase()
        {

        }

        protected ShopDataBase(int id)
            : base(id)
        {
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Only keys present in the dictionary change a field. A key that is present but null
        /// clears the strings and Data, sets Status to 0 and sets Date to now. Values are cast
        /// directly, so a status stored as a long or a date stored as text throws
        /// InvalidCastException.
        /// </summary>
        public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
        {            
            base.FromKeyValueCollection(data);

            if (data.ContainsKey("cboid"))
            {
                object value = data["cboid"];
                CBoID = (value == null) ? (null) : ((string)value);
            }
            if (data.ContainsKey("newcboid"))
            {
                object value = data["newcboid"];
                NewCBoID = (value == null) ? (null) : ((string)value);
            }
            if (data.ContainsKey("debcode"))
            {
                object value = data["debcode"];
                DebCode = (value == null) ? (null) : ((string)value);
            }
            if (data.ContainsKey("data"))
            {
                object value = data["data"];
                // A null here leaves the record without a data element in its XML, and slash
                // lookups in ShopData then return null.
                Data = (value == null) ? (null) : ((Document)value);
            }
            if (data.ContainsKey("status"))
            {
                object value = data["status"];
                Status = (value == null) ? (0) : ((int)value);
            }
            if (data.ContainsKey("table"))
            {
                object value = data["table"];
                Table = (value == null) ? (null) : ((string)value);
            }
            if (data.ContainsKey("date"))
            {
                object value = data["date"];
                Date = (value == null) ? (DateTime.Now) : ((DateTime)value);
            }
        }

        /// <summary>
        /// Xml representatie van item
        /// </summary>
        /// <returns>String met XML wat achtereenvolgens alle instanties bevat met tag [tag]</returns>
        public override string ToXml()
        {
            return ToXml("shopdata");
        }
        /// <summary>
        /// With a root node, the fields are appended as child elements and the root's inner XML is
        /// returned; without one, the same elements are built as a string. Status and date are
        /// always written and the other fields only when non-null, so FromXml keeps its current
        /// values for the missing ones.
        /// </summary>
        protected override string FieldsToXml(Node root)
        {
            if (root != null)
            {
                base.FieldsToXml(root);
                if (CBoID != null) root.AppendChild("cboid", CBoID);
                if (NewCBoID != null) root.AppendChild("newcboid", NewCBoID);
                if (DebCode != null) root.AppendChild("debcode", DebCode);
                // The Data root belongs to another document, so it is imported (deep) into root's
                // owner document before it is appended.
                if (Data != null) root.AppendChild(root.OwnerDocument.ImportNode(Data.Root, true));
                root.AppendChild("status", Status.ToString(CultureInfo.InvariantCulture));
                if (Table != null) root.AppendChild("table", Table);
                root.AppendChild("date", Utils.DateTimeToXmlDate(Date));
                return root.InnerXml;
            }
            else
            {
                StringBuilder s = new StringBuilder();
                s.Append(base.FieldsToXml(root));
                if (CBoID != null) s.Append(Utils.TaggedXmlValue("cboid", CBoID, new string[0]));
                if (NewCBoID != null) s.Append(Utils.TaggedXmlValue("newcboid", NewCBoID, new string[0]));
                if (DebCode != null) s.Append(Utils.TaggedXmlValue("debcode", DebCode, new string[0]));
                // Data.OuterXml already carries its own <data> element, so no wrapping tag is
                // added.
                if (Data != null) s.Append(Data.OuterXml);
                s.Append(Utils.TaggedXmlValue("status", Status, new string[0]));
                if (Table != null) s.Append(Utils.TaggedXmlValue("table", Table, new string[0]));
                s.Append(Utils.TaggedXmlValue("date", Utils.DateTimeToXmlDate(Date), new string[0]));
                return s.ToString();
            }
        }

        /// <summary>
        /// An element absent from n leaves its field unchanged, because the current value is passed
        /// as the default. A null node changes nothing, including the inherited fields.
        /// </summary>
        public override void FromXml(Node n)
        {
            if (n != null)
            {
                base.FromXml(n);
                CBoID = n.GetText("cboid", CBoID);
                NewCBoID = n.GetText("newcboid", NewCBoID);
                DebCode = n.GetText("debcode", DebCode);
                Node dataNode = n.SelectSingleNode("data");
                if (dataNode != null)
                {
                    // The whole data element, tag included, is reparsed into a new document, so
                    // later edits do not touch n's document.
                    Data = new Document(dataNode.OuterXml);
                }
                Status = n.GetInt("status", Status);
                Table = n.GetText("table", Table);
                dataNode = n.SelectSingleNode("date");
                if (dataNode != null)
                {
                    // Date is parsed only when the date element exists; otherwise it keeps its
                    // value.
                    Date = MelriNor.Conversions.FromXmlDate(n.GetText("date"));
                }
            }
        }

        /// <summary>
        /// Copies by a round trip through ToXml and FromXml, so Data is reparsed rather than shared
        /// and the copy is a ShopData. Null string fields are not written and stay null in the
        /// copy. A null Data gives the copy the fresh &lt;data /&gt; document from the field
        /// initializer.
        /// </summary>
        public ShopData Clone()
        {
            Document d = new Document(this.ToXml());
            ShopData ti = new ShopData();
            ti.FromXml(d.Root);
            return ti;
        }

        #endregion

        #region Static Properties

        /// <summary>
        /// Maps each property name to a field, its type and its table storage; the name attributes
        /// match the element names used by FieldsToXml and FromXml.
        /// </summary>
        public static string TableDef
        {
            get
            {
                return @"<cte name=""shopdata"" classname=""ShopData"" tablename=""ShopData"" systemstring=""ID"" directdelete=""true"">
    <properties>
      <property name=""cboid"" classname=""CBoID"" type=""string"" intable=""true"" summary=""BizzView CBoID"" />
      <property name=""newcboid"" classname=""NewCBoID"" type=""string"" intable=""true"" summary=""Nieuwe CBoID"" />
      <property name=""debcode"" classname=""DebCode"" type=""string"" intable=""true"" summary=""Debiteur code bij wijziging"" />
      <property name=""data"" classname=""Data"" type=""Document"" intable=""true"" init=""true"" summary=""Item data"" />
      <property name=""status"" classname=""Status"" type=""int"" intable=""true"" summary=""Item status"" />
      <property name=""table"" classname=""Table"" type=""string"" intable=""true"" summary=""Item table"" />
      <property name=""date"" classname=""Date"" type=""System.DateTime"" intable=""true"" summary=""Import datum + tijd"" />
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
                // Names match case-sensitively here, unlike the dictionary keys in
                // FromKeyValueCollection. Unknown names go to the base indexer, and Status comes
                // back boxed as an int.
                switch (entityName)
                {
                    case "cboid":
                        return CBoID;
                    case "newcboid":
                        return NewCBoID;
                    case "debcode":
                        return DebCode;
                    case "data":
                        return Data;
                    case "status":
                        return Status;
                    case "table":
                        return Table;
                    case "date":
                        return Date;
                    default:
                        return base[entityName];
                }
            }
        }

        /// <summary>
        /// Unknown tags map to ClauseEntity.Always instead of failing.
        /// </summary>
        public virtual ClauseEntity GetClauseEntity(string tag)
        {
            switch (tag)
            {
                case "cboid":
                    return ClauseEntity.CBoID;
                case "newcboid":
                    return ClauseEntity.NewCBoID;
                case "debcode":
                    return ClauseEntity.DebCode;
                case "data":
                    return ClauseEntity.Data;
                case "status":
                    return ClauseEntity.Status;
                case "table":
                    return ClauseEntity.Table;
                case "date":
                    return ClauseEntity.Date;
                default:
                    return ClauseEntity.Always;
            }
        }

        public override object this[ClauseEntity key]
        {
            get 
            {
                switch (key)
                {
                    case ClauseEntity.CBoID:
                        return this.CBoID;
                    case ClauseEntity.NewCBoID:
                        return this.NewCBoID;
                    case ClauseEntity.DebCode:
                        return this.DebCode;
                    case ClauseEntity.Data:
                        return this.Data;
                    case ClauseEntity.Status:
                        return this.Status;
                    case ClauseEntity.Table:
                        return this.Table;
                    case ClauseEntity.Date:
                        return this.Date;
                    default:
                        return base[key];
                }
            }
        }

        #endregion
    }
}

/*
 * Defines the shared fields of an account entity and moves them between a case-insensitive
 * key/value dictionary, XML and two lookup indexers. FieldsToXml writes the fields, either as
 * child nodes under a given Node or, when no node is given, as a concatenated string. FromXml
 * reads the same element names back. Clone chains ToXml and FromXml to build a new Rekeningkaart.
 * TableDef returns a fixed XML description of the properties under the same lowercase names that
 * the dictionary, XML and string indexer use. GetClauseEntity turns a tag into a ClauseEntity
 * value, which the second indexer resolves to a field.
 */
using System;
using System.Text;
using MelriNor.Data;
using MelriNor.Xml;
using System.Xml;
using System.Globalization;

namespace CommonTypes.Entities
{
    #region RekeningkaartBase
	#region class RekeningkaartBase
    /// <summary>
    /// RekeningkaartBase
    /// </summary>
    [Serializable]
    public abstract class RekeningkaartBase: HierarchicalBaseEntity
    {
        #region Fields
        /// <summary>
        /// Code member
        /// </summary>
        public B36 Code;

        /// <summary>
        /// Description member
        /// </summary>
        public string Description;

        /// <summary>
        /// Type member
        /// </summary>
        public RekeningkaartType Type;

        /// <summary>
        /// SubType member
        /// </summary>
        public RekeningkaartSubtype SubType;

        /// <summary>
        /// BTWCode member
        /// </summary>
        public B36 BTWCode;

        /// <summary>
        /// DefaultDesc member
        /// </summary>
        public string DefaultDesc;

        /// <summary>
        /// BalansVW member
        /// </summary>
        public BalansVW BalansVW;

        /// <summary>
        /// ParentID member
        /// </summary>
        public int ParentID
        {
            // ParentID has no field of its own in this class. It reads and writes the inherited
            // _parentID, so the base type and this property share one value.
            get
            {
                return this._parentID;
            }

            set
            {
                this._parentID = value;
            }
        }

        /// <summary>
        /// Mutaties member
        /// </summary>
        public MutatieCollection Mutaties = new MutatieCollection();

        /// <summary>
        /// BTWGroep member
        /// </summary>
        public BTWGroep BTWGroep;

        /// <summary>
        /// Deleted member
        /// </summary>
        public int Deleted;

        /// <summary>
        /// Default TGR for this entity
        /// </summary>
        public B36 DefaultTgr;

        /// <summary>
        /// Additional properties
        /// </summary>
        public Document Extra = new Document("<extra />");

        /// <summary>
        /// Modified on
        /// </summary>
        public DateTime Modified;

        /// <summary>
        /// Created on
        /// </summary>
        public DateTime Created;
        #endregion

        #region constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        protected RekeningkaartBase()
        {
        }

        /// <summary>
        /// Constructor by database id
        /// </summary>
        /// <param name="id">Database id</param>
        /// <exception cref="System.Data.RecordNotFoundException">Record not found</exception>
        protected RekeningkaartBase(int id)
            : base(id)
        {
        }

        #endregion de constructori

        #region methods
        /// <summary>
        /// Set all properties from dictionary
        /// </summary>
        /// <param name="data">Collection of key value pairs</param>
        public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
        {
            // The base fields are applied first. After that, only keys present in the dictionary
            // change a field here; a missing key leaves the current value untouched.
            base.FromKeyValueCollection(data);

            if (data.ContainsKey("code"))
            {
                object a = data["code"];
                if (a != null) 
	            {
                    // This is a direct cast of the boxed object, so the stored value must already
                    // be a B36. Any other type, such as a string code, throws InvalidCastException
                    // instead of being converted.
                    Code = (B36)a;
	            } 
                else 
	            {
                    // If the key is present with a null value, the field is cleared. This differs
                    // from a missing key, which keeps the old value.
                    Code = null;
	            } 
            }

            if (data.ContainsKey("description"))
            {
                object a = data["description"];
                if (a != null) 
	            {
                    Description = (string)a;
	            } 
                else 
	            {
                    Description = null;
	            } 
            }

            if (data.ContainsKey("type"))
            {
                object a = data["type"];
                if (a != null) 
	            {
                    // The value must be a boxed RekeningkaartType or its exact underlying integer
                    // type. A boxed long, for example, fails to unbox here.
                    Type = (RekeningkaartType)a;
	            } 
                else 
	            {
                    // A null value maps to the fixed member KBG. So whenever the key is present,
                    // the previous Type is replaced either way.
                    Type = RekeningkaartType.KBG;
	            } 
            }

            if (data.ContainsKey("subtype"))
            {
                object a = data["subtype"];
                if (a != null) 
	            {
                    SubType = (RekeningkaartSubtype)a;
	            } 
                else 
	            {
                    // Null gives Binnenland, in the same way as Type.
                    SubType = RekeningkaartSubtype.Binnenland;
	            } 
            }

            if (data.ContainsKey("btwcode"))
            {
                object a = data["btwcode"];
                if (a != null) 
	            {
                    BTWCode = (B36)a;
	            } 
                else 
	            {
                    BTWCode = null;
	            }
            }

            if (data.ContainsKey("defaultdesc"))
            {
                object a = data["defaultdesc"];
                if (a != null) 
	            {
                    DefaultDesc = (string)a;
	            } 
                else 
	            {
                   DefaultDesc = null;
	            } 
            }

            if (data.ContainsKey("balansvw"))
            {
                object a = data["balansvw"];
                if (a != null) 
	            {
                    BalansVW = (BalansVW)a;
	            } 
                else 
	            {
                    // Null gives BalansVW.Anders.
                    BalansVW = BalansVW.Anders;
	            } 
            }

            if (data.ContainsKey("mutaties"))
            {
                object a = data["mutaties"];
                if (a != null) 
	            {
                    Mutaties = (MutatieCollection)a;
	            } 
                else 
	            {
                    // This nulls the collection that the field initializer created. FieldsToXml
                    // and the string indexer then skip mutaties until FromXml or another
                    // dictionary load supplies a new collection.
                    Mutaties = null;
	            } 
            }

            if (data.ContainsKey("btwgroep"))
            {
                object a = data["btwgroep"];
                if (a != null) 
	            {
                    BTWGroep = (BTWGroep)a;
	            } 
                else 
	            {
                    BTWGroep = null;
	            } 
            }

            if (data.ContainsKey("deleted"))
            {
                object a = data["deleted"];
                if (a != null) 
	            {
                    // The cast requires a boxed int. A null value resets the flag to 0.
                    Deleted = (int)a;
	            } 
                else 
	            {
                    Deleted = 0;
	            } 
            }

            if (data.ContainsKey("defaulttgr"))
            {
                object a = data["defaulttgr"];
                if (a != null) 
	            {
                    DefaultTgr = (B36)a;
	            } 
                else 
	            {
                    DefaultTgr = null;
	            } 
            }

            if (data.ContainsKey("extra"))
            {
                object a = data["extra"];
                if (a != null) 
	            {
                    // The cast keeps the passed Document object itself, so later changes to either
                    // side are seen by both.
                    Extra = (Document)a;
	            } 
                else 
	            {
                    // With a null Extra, FieldsToXml writes no extra element at all.
                    Extra = null;
	            } 
            }
        }

        /// <summary>
        /// Returns XML representation of the entity
        /// </summary>
        /// <returns>Xml string</returns>
        public override string ToXml()
        {
            // The element name matches what the collection writes for each child and what Clone
            // parses back.
            return ToXml("rekeningkaart");
        }

        /// <summary>
        /// Override of FieldsToXml
        /// </summary>
        /// <returns>Xml</returns>
        protected override string FieldsToXml(Node root)
        {
            // This is the node mode. Fields are appended as children of root, and the method
            // returns root.InnerXml, which also includes any base fields and children already on
            // root.
            if (root != null)
            {
                base.FieldsToXml(root);
                if (this.Code != null)
                {
                    // Null reference fields get no element at all. FromXml then keeps the reader's
                    // current value for them, because it only assigns when the element exists.
                    root.AppendChild("code", this.Code.ToString());
                }

                if (this.Description != null)
                {
                    root.AppendChild("description", this.Description);
                }

                // Enums are written as their integer value in invariant culture, so a member with
                // underlying value 8 becomes "8". FromXml reads it back with GetInt and casts it
                // to the enum.
                root.AppendChild("type", ((int)this.Type).ToString(CultureInfo.InvariantCulture));
                root.AppendChild("subtype", ((int)this.SubType).ToString(CultureInfo.InvariantCulture));
                if (this.BTWCode != null)
                {
                    root.AppendChild("btwcode", this.BTWCode.ToString());
                }

                if (this.DefaultDesc != null)
                {
                    root.AppendChild("defaultdesc", this.DefaultDesc);
                }

                root.AppendChild("balansvw", ((int)this.BalansVW).ToString(CultureInfo.InvariantCulture));

                // ParentID, type, subtype, balansvw and deleted are value types, so they are
                // always written, even when zero.
                root.AppendChild("parentid", this.ParentID.ToString(CultureInfo.InvariantCulture));

                if (this.Mutaties != null)
                {
                    // The nested collection appends its own "mutaties" element under root instead
                    // of returning text.
                    this.Mutaties.ToXml("mutaties", root);
                }

                if (this.BTWGroep != null)
                {
                    this.BTWGroep.ToXml("btwgroep", root);
                }

                root.AppendChild("deleted", this.Deleted.ToString(CultureInfo.InvariantCulture));

                if (this.DefaultTgr != null)
                {
                    root.AppendChild("defaulttgr", this.DefaultTgr.ToString());
                }

                if (this.Extra != null)
                {
                    // Extra's root element belongs to a different document. It is imported, deep,
                    // into root's owner document before being appended as a child.
                    root.AppendChild(root.OwnerDocument.ImportNode(this.Extra.Root, true));
                }

                return root.InnerXml;
            }
            else
            {
                // This is the string mode, used when no node is supplied. It emits the elements in
                // the same order and under the same null checks as node mode.
                StringBuilder fields = new StringBuilder();
                fields.Append(base.FieldsToXml(root));
                if (this.Code != null)
                {
                    fields.Append(Utils.TaggedXmlValue("code", this.Code));
                }

                if (this.Description != null)
                {
                    fields.Append(Utils.TaggedXmlValue("description", this.Description));
                }

                // Enums are cast to int before tagging, so the string form also carries numbers
                // rather than member names.
                fields.Append(Utils.TaggedXmlValue("type", (int)this.Type));
                fields.Append(Utils.TaggedXmlValue("subtype", (int)this.SubType));
                if (this.BTWCode != null)
                {
                    fields.Append(Utils.TaggedXmlValue("btwcode", this.BTWCode));
                }

                if (this.DefaultDesc != null)
                {
                    fields.Append(Utils.TaggedXmlValue("defaultdesc", this.DefaultDesc));
                }

                fields.Append(Utils.TaggedXmlValue("balansvw", (int)this.BalansVW));

                fields.Append(Utils.TaggedXmlValue("parentid", this.ParentID));

                if (this.Mutaties != null)
                {
                    // In string mode the collection is serialized with its own parameterless ToXml
                    // rather than with an explicit "mutaties" tag.
                    fields.Append(this.Mutaties.ToXml());
                }

                if (this.BTWGroep != null)
                {
                    fields.Append(this.BTWGroep.ToXml("btwgroep", root));
                }

                fields.Append(Utils.TaggedXmlValue("deleted", this.Deleted));

                if (this.DefaultTgr != null)
                {
                    fields.Append(Utils.TaggedXmlValue("defaulttgr", this.DefaultTgr));
                }

                if (this.Extra != null)
                {
                    // OuterXml includes Extra's own root element. For the initial document this is
                    // "<extra />", which FromXml finds again under the name "extra".
                    fields.Append(this.Extra.OuterXml);
                }

                return fields.ToString();
            }
        }

        /// <summary>
        /// Loads this entity form given Xml node
        /// </summary>
        /// <param name="n">Xml node representing this entity</param>
        public override void FromXml(Node n)
        {
            // A null node is ignored, so the instance stays unchanged.
            if (n != null)
            {
                base.FromXml(n);
                Node nx;
                nx = n.SelectSingleNode("code");
                if (nx != null)
                {
                    // Code is rebuilt from the element text only when the element exists.
                    // Otherwise the current Code, possibly null, is kept.
                    this.Code = new B36(n.GetText("code"));
                }

                // The current value is passed as the fallback, so FromXml on an already filled
                // instance overwrites only the fields present in the node.
                this.Description = n.GetText("description", this.Description);
                this.Type = (RekeningkaartType)n.GetInt("type", (int)this.Type);
                this.SubType = (RekeningkaartSubtype)n.GetInt("subtype", (int)this.SubType);
                nx = n.SelectSingleNode("btwcode");
                if (nx != null)
                {
                    this.BTWCode = new B36(n.GetText("btwcode"));
                }

                this.DefaultDesc = n.GetText("defaultdesc", this.DefaultDesc);
                this.BalansVW = (BalansVW)n.GetInt("balansvw", (int)this.BalansVW);

                // ParentID goes through the property, and so into the inherited _parentID.
                this.ParentID = n.GetInt("parentid", this.ParentID);

                nx = n.SelectSingleNode("mutaties");
                if (nx != null)
                {
                    // A new collection replaces the old one rather than merging into it. Without a
                    // mutaties element, the existing collection, or null, remains.
                    this.Mutaties = new MutatieCollection();
                    this.Mutaties.FromXml(nx);
                }

                nx = n.SelectSingleNode("btwgroep");
                if (nx != null)
                {
                    // As with mutaties, a new BTWGroep object is filled from the nested node and
                    // replaces any previous one.
                    this.BTWGroep = new BTWGroep();
                    this.BTWGroep.FromXml(nx);
                }

                this.Deleted = n.GetInt("deleted", this.Deleted);

                nx = n.SelectSingleNode("defaulttgr");
                if (nx != null)
                {
                    this.DefaultTgr = new B36(n.GetText("defaulttgr"));
                }

                nx = n.SelectSingleNode("extra");
                if (nx != null)
                {
                    // Extra is built from OuterXml, so its root is the extra element itself. This
                    // matches FieldsToXml, which writes Extra.Root or Extra.OuterXml back under
                    // that name.
                    this.Extra = new Document(nx.OuterXml);
                }
            }
        }

        /// <summary>
        /// Clone this object
        /// </summary>
        /// <returns>Clone</returns>
        public Rekeningkaart Clone()
        {
            // Clone is a round trip through this entity's XML text. Only what FieldsToXml writes
            // and FromXml reads carries over. For example, a source with Mutaties set to null
            // writes no mutaties element, so the clone keeps the empty collection it was
            // constructed with.
            Document d = new Document(this.ToXml());
            // The result is always a plain Rekeningkaart, whatever the runtime type of this
            // instance is.
            Rekeningkaart result = new Rekeningkaart();
            result.FromXml(d.Root);

            return result;
        }
        #endregion de metode

        #region TableDef
        /// <summary>
        /// TableDef static property
        /// </summary>
        static public string TableDef
        {
            get
            {
                // This returns the same literal on every call. Its property names are the
                // lowercase keys used by FromKeyValueCollection, the XML elements and the string
                // indexer. The intable attribute marks which of them belong to the table.
                return
@"<cte name=""rekeningkaart"" classname=""Rekeningkaart"" tablename=""rekeningschema"" systemstring=""ID"" baseclass=""HierarchicalBaseEntity"" timestamp=""true"" dlpointer=""Administratie"">
    <properties>
      <property name=""code"" classname=""Code"" type=""B36"" intable=""true"" summary=""Rek schema code in Base36"" />
      <property name=""description"" classname=""Description"" type=""string"" intable=""true"" summary=""Rek schema beschrijving"" />
      <property name=""type"" classname=""Type"" type=""RekeningkaartType"" intable=""true"" summary=""Grootboek = 0, KBG = 1, Debiteur = 2, Crediteur = 3, Inkoop = 7, Verkoop = 8, BTW = 9, Overboek = 68, Openingsbalans = 67, Mutatieverslag = 69"" />
      <property name=""subtype"" classname=""SubType"" type=""RekeningkaartSubtype"" intable=""true"" summary=""binnenland= 0, buitenland= 1"" />
      <property name=""btwcode"" classname=""BTWCode"" type=""B36"" intable=""true"" summary=""Rek schema BTW code in Base36"" nullable=""false"" />
      <property name=""defaultdesc"" classname=""DefaultDesc"" type=""string"" intable=""true"" summary=""Rek schema default beschrijving"" />
      <property name=""balansvw"" classname=""BalansVW"" type=""BalansVW"" intable=""true"" summary=""Balans /verlies winst"" />
      <property name=""parentid"" classname=""ParentID"" type=""int"" intable=""true"" summary=""Parent Rek schema"" inbase=""true"" />
      <property name=""mutaties"" classname=""Mutaties"" type=""MutatieCollection"" intable=""false"" init=""true"" />
      <property name=""btwgroep"" classname=""BTWGroep"" type=""BTWGroep"" intable=""false"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""defaulttgr"" classname=""DefaultTgr"" type=""B36"" intable=""true"" summary=""Standaard TGR kaart"" />
      <property name=""extra"" classname=""Extra"" type=""Document"" intable=""true"" init=""true"" summary=""Extra velden rekeningkaart"" />
    </properties>
  </cte>
";
            }
        }
        #endregion TableDef

        /// <summary>
        /// Get value of the entity by given path
        /// </summary>
        /// <param name="entityName">The name of the entity</param>
        /// <returns>Value of this entity</returns>
        public override object this[string entityName]
        {
            get
            {
                // "mutaties." is 9 characters long, so "mutaties.x" forwards "x" to the
                // collection's own indexer. The prefix test ignores case. If Mutaties is null, the
                // name drops to the switch, matches no case there and reaches base.
                if (entityName.StartsWith("mutaties.", StringComparison.OrdinalIgnoreCase) && this.Mutaties != null)
                {
                    return this.Mutaties[entityName.Substring(9)];
                }

                if (entityName.StartsWith("btwgroep.", StringComparison.OrdinalIgnoreCase) && this.BTWGroep != null)
                {
                    // "btwgroep." is also 9 characters long, so the same Substring(9) strips the
                    // prefix.
                    return this.BTWGroep[entityName.Substring(9)];
                }

                // Unlike the prefix tests, this switch is case-sensitive, so "Code" is not matched
                // here and is passed to base. Names not listed, such as parentid, also go to base.
                switch (entityName)
                {
                    case "code":
                        return Code;

                    case "description":
                        return Description;

                    case "type":
                        return Type;

                    case "subtype":
                        return SubType;

                    case "btwcode":
                        return BTWCode;

                    case "defaultdesc":
                        return DefaultDesc;

                    case "balansvw":
                        return this.BalansVW;

                    case "mutaties":
                        return this.Mutaties;

                    case "btwgroep":
                        return this.BTWGroep;

                    case "deleted":
                        return Deleted;

                    case "defaulttgr":
                        return DefaultTgr;

                    case "extra":
                        return Extra;

                    case "modified":
                        // modified and created are readable here, although FromKeyValueCollection
                        // and FieldsToXml in this class do not handle them.
                        return Modified;

                    case "created":
                        return Created;

                    default:
                        return base[entityName];
                }
            }
        }

        #region GetClauseEntity
        /// <summary>
        /// Translates  el name into Clause entity name
        /// </summary>
        /// <param name="tag">tag name</param>
        /// <returns>Clause entity</returns>
        public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
        {
            // The match is case-sensitive. mutaties, btwgroep and any unknown tag have no case, so
            // they all fall through to Always.
            switch (tag)
            {
                case "code":
                    return CommonTypes.Clauses.ClauseEntity.Code;

                case "description":
                    return CommonTypes.Clauses.ClauseEntity.Description;

                case "type":
                    return CommonTypes.Clauses.ClauseEntity.Type;

                case "subtype":
                    return CommonTypes.Clauses.ClauseEntity.SubType;

                case "btwcode":
                    return CommonTypes.Clauses.ClauseEntity.BTWCode;

                case "defaultdesc":
                    return CommonTypes.Clauses.ClauseEntity.DefaultDesc;

                case "balansvw":
                    return CommonTypes.Clauses.ClauseEntity.BalansVW;

                case "parentid":
                    return CommonTypes.Clauses.ClauseEntity.ParentID;

                case "deleted":
                    return CommonTypes.Clauses.ClauseEntity.Deleted;

                case "defaulttgr":
                    return CommonTypes.Clauses.ClauseEntity.DefaultTgr;

                case "extra":
                    return CommonTypes.Clauses.ClauseEntity.Extra;
            }

            return CommonTypes.Clauses.ClauseEntity.Always;
        }
        #endregion

        #region this[ClauseEntity]
        /// <summary>
        /// Gets the entity by given key
        /// </summary>
        /// <param name="key">Name of entity</param>
        /// <returns>Entity</returns>
        public override object this[CommonTypes.Clauses.ClauseEntity key]
        {
            get
            {
                // ParentID is mapped by GetClauseEntity but has no case here, so that key, like
                // any other key not listed, is resolved by base[key].
                switch (key)
                {
                    case CommonTypes.Clauses.ClauseEntity.Code:
                        return Code;

                    case CommonTypes.Clauses.ClauseEntity.Description:
                        return Description;

                    case CommonTypes.Clauses.ClauseEntity.Type:
                        return Type;

                    case CommonTypes.Clauses.ClauseEntity.SubType:
                        return SubType;

                    case CommonTypes.Clauses.ClauseEntity.BTWCode:
                        return BTWCode;

                    case CommonTypes.Clauses.ClauseEntity.DefaultDesc:
                        return DefaultDesc;

                    case CommonTypes.Clauses.ClauseEntity.BalansVW:
                        return this.BalansVW;

                    case CommonTypes.Clauses.ClauseEntity.Deleted:
                        return Deleted;

                    case CommonTypes.Clauses.ClauseEntity.DefaultTgr:
                        return DefaultTgr;

                    case CommonTypes.Clauses.ClauseEntity.Extra:
                        return Extra;

                    default:
                        return base[key];
                }
            }
        }
        #endregion
    }
    #endregion de clasa RekeningkaartBase
	#endregion
}

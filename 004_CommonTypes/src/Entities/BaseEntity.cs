using System;
using System.Globalization;
using System.Text;
using MelriNor.Xml;
using MelriNor.Data;
using CommonTypes.Clauses;
using CommonTypes.Format;

namespace CommonTypes.Entities
{
    /// <summary>
    /// Base of all entities: carries the ID and the XML and key/value plumbing the generated
    /// entity bases extend. Derived classes call the base first and then add their own fields.
    /// </summary>
    [Serializable()]
    public class BaseEntity : IComparable
    {
        #region variables
        public int ID = 0;
        /// <summary>
        /// Row count of a grouped query (the "cnt" column); 0 when not grouped.
        /// </summary>
        public int GroupCount = 0;
        /// <summary>
        /// The program's current date, set by BaseEntityCollection.SetProgramDate.
        /// </summary>
        public DateTime ProgramDate;
        #endregion

        #region constructors
        public BaseEntity()
        {
        }

        public BaseEntity(int id)
        {
            ID = id;
        }
        #endregion

        #region key/value
        public virtual void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
        {
            if (data.ContainsKey("id"))
            {
                object v = data["id"];
                ID = v != null ? (int)v : 0;
            }
        }
        #endregion

        #region Xml
        /// <summary>
        /// Serialize to Xml text; entities override this with their own tag.
        /// </summary>
        public virtual string ToXml()
        {
            return ToXml("baseentity");
        }

        public virtual string ToXml(string tag)
        {
            return ToXml(tag, null);
        }

        /// <summary>
        /// With a root, an element named tag is appended to it and filled with the fields, and the
        /// whole root's XML is returned. Without one, the element is returned as text.
        /// </summary>
        public virtual string ToXml(string tag, Node root)
        {
            if ((object)root != null)
            {
                FieldsToXml(root.AppendChild(tag));
                return root.OuterXml;
            }
            return "<" + tag + ">" + FieldsToXml(null) + "</" + tag + ">";
        }

        /// <summary>
        /// Writes the fields into root and returns its inner XML, or, without a root, returns the
        /// fields as XML text.
        /// </summary>
        protected virtual string FieldsToXml(Node root)
        {
            if ((object)root != null)
            {
                root.AppendChild("id", ID.ToString(CultureInfo.InvariantCulture));
                return root.InnerXml;
            }
            return Utils.TaggedXmlValue("id", ID);
        }

        public virtual void FromXml(Node n)
        {
            if ((object)n != null)
            {
                ID = n.GetInt("id", ID);
            }
        }
        #endregion

        #region accessors
        public virtual object this[string entityName]
        {
            get
            {
                if (entityName == "id")
                {
                    return ID;
                }
                return null;
            }
        }

        public virtual object this[ClauseEntity key]
        {
            get
            {
                if (key == ClauseEntity.ID)
                {
                    return ID;
                }
                return null;
            }
        }
        #endregion

        #region misc
        /// <summary>
        /// Creates an empty collection suited to this kind of entity.
        /// </summary>
        public virtual BaseEntityCollection CreateCollection()
        {
            return new BaseEntityCollection();
        }

        /// <summary>
        /// Text for display in the given format.
        /// </summary>
        public virtual string ToString(DataFormat df)
        {
            return ToString();
        }

        /// <summary>
        /// Default order is by ID, used by BaseEntityCollection.Sort().
        /// </summary>
        public int CompareTo(object obj)
        {
            BaseEntity other = obj as BaseEntity;
            if (other == null)
            {
                return 1;
            }
            return ID.CompareTo(other.ID);
        }
        #endregion
    }
}

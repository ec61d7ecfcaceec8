/*
 * Extends the shop data entity so that a name lookup can reach into an XML field by a slash path.
 * Plain names go to the inherited lookup.
 */
#region Using Directives
using System;
using System.Linq;

using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes.Clauses;
#endregion

namespace CommonTypes.Entities
{
    [Serializable]
    public class ShopData : ShopDataBase
    {
        #region Constructors

        public ShopData()
            : base()
        {

        }

        public ShopData(int id)
            : base(id)
        {
        }
        #endregion

        #region IEntity Members

        public override object this[string entityName]
        {
            get
            {
                // For "data/price", the text before the first slash ("data") picks a Document
                // field and the rest ("price") is read from its root. A null document gives null,
                // and a field that is not a Document throws InvalidCastException.
                if (entityName.Contains("/"))
                {
                    int i = entityName.IndexOf("/", StringComparison.OrdinalIgnoreCase);
                    string l = entityName.Substring(0, i);
                    string r = entityName.Substring(i + 1);
                    Document d = (Document)this[l];
                    return (d == null) ? (null) : (d.Root.GetText(r));
                }
                else
                {
                    return base[entityName];
                }
            }
        }
        #endregion
    }
}

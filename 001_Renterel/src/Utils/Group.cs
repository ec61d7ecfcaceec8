#region

using System;
using CommonTypes.Clauses;
using OrderBy = CommonTypes.Clauses.OrderBy;

#endregion IMPORTS

namespace Renterel.Utils
{
    /// <summary>structure d'info sur le groupe</summary>
    public class Group
    {
        /// <summary>clause de tri pour grouper</summary>
        public OrderBy OrderBy;
        /// <summary>list associee</summary>
        public string GridID;
        /// <summary>rajouter "AND"+... dans la clause de tri pour identifier le groupe</summary>
        public bool GenerateEveryHeader;
        /// <summary>Le champ utlisite pour creer l'entête du groupe n'est pas celui du file par defaut</summary>
        public Object HeaderForValue;

        /// <summary>
        /// Passes null for the header value, so groups made this way always have
        /// GenerateEveryHeader set.
        /// </summary>
        public Group(OrderBy ob, string gridId) : this(ob, gridId, null)
        {
        }

        public Group(OrderBy ob, string gridId, Object headerForValue)
        {
            OrderBy = ob;
            GridID = gridId;
            // Only a group built without a header value gets GenerateEveryHeader set; when a value
            // is given the flag keeps its default of false.
            if (headerForValue == null) GenerateEveryHeader = true;
            HeaderForValue = headerForValue;
        }
    }
}

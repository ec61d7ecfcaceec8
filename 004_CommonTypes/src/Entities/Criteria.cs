/*
 * Extends the Criteria entity with a case-insensitive free-text search over its name and the text
 * elements stored in its Criteria and Values XML documents.
 */
using System;
using System.Globalization;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
	/// <summary>
	/// Summary description for Criteria
	/// </summary>
	[System.Serializable]
	public class Criteria : CriteriaBase
	{
		#region Members
        public int TempVolgNr;
		#endregion Members

        /// <summary>
        /// Returns true on the first substring hit, checking Name, then the description, tgrnaam
        /// and extra elements of Criteria, then the description of Values; text must not be null.
        /// </summary>
        public bool FindText(string text)
        {
            // Upper-casing both sides with the invariant culture keeps the match independent of
            // the current culture; a null Name is skipped.
            if (Name != null && Name.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (this.Criteria.Root.GetText("description").ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (this.Criteria.Root.GetText("tgrnaam").ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (this.Criteria.Root.GetText("extra").ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            if (Values.Root.GetText("description").ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            return false;
        }
		#region Constructors

		/// <summary>
		/// Create a new instance of the <see cref="Criteria" /> class
		/// </summary>
		public Criteria(): base()
		{
		}

		public Criteria(int id) : base(id)
		{
		}
		

		#endregion Constructors
	}
}

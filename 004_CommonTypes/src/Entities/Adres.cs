/*
 * Adds an emptiness check, text search and field-by-field merging to the address entity from
 * AdresBase. IsEmpty and FindText only read the stored name, location and contact fields. Merge
 * copies set values from another Adres over this one, using IsEmptyMerge to decide what counts as
 * set.
 */
using System;
using System.Globalization;

namespace CommonTypes.Entities
{
	[Serializable]
    public class Adres : AdresBase
    {
		/// <summary>
		/// Controleert of adres leeg is, indien alle velden leeg zijn is adres leeg
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// Each field counts as empty when it is null or whitespace only; Format and Type
				// are not looked at, so an address holding only those still reads as empty.
				bool empty1 = (Naam1 == null || (Naam1 != null && Naam1.Trim().Length == 0)),
				empty2 = (Naam2 == null || (Naam2 != null && Naam2.Trim().Length == 0)),
				empty3 = (Adres == null || (Adres != null && Adres.Trim().Length == 0)),
				empty4 = (Postcode == null || (Postcode != null && Postcode.Trim().Length == 0)),
				empty5 = (Plaats == null || (Plaats != null && Plaats.Trim().Length == 0)),
                empty6 = (Staat == null || (Staat != null && Staat.Trim().Length == 0)),
                empty7 = (Land == null || (Land != null && Land.Trim().Length == 0)),
				empty8 = (Tel == null || (Tel != null && Tel.Trim().Length == 0)),
                empty9 = (Fax == null || (Fax != null && Fax.Trim().Length == 0)),
				empty10 = (Mail == null || (Mail != null && Mail.Trim().Length == 0));
				if (empty1 && empty2 && empty3 && empty4 && empty5 && empty6 && empty7 && empty8 && empty9 && empty10)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Controleert een tekst tegen de namen, plaats, land en e-mail van het adres
		/// </summary>
		public bool FindText(string text, bool minimal)
		{
			// Case-insensitive substring match on Naam1, Naam2, Plaats, Land and Mail in that
			// order, returning on the first hit; Adres, Postcode, Staat, Tel and Fax are not
			// searched. text must not be null, and an empty text matches the first of these fields
			// that is non-null.
			if (Naam1 != null && Naam1.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (Naam2 != null && Naam2.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (Plaats != null && Plaats.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (Land != null && Land.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (Mail != null && Mail.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// mergeSource must not be null. A field is copied only when IsEmptyMerge finds the source
        /// value set, so a source Tel of "" keeps this Tel, while a Tel of " " overwrites it,
        /// because merging does not trim the way IsEmpty does.
        /// </summary>
        public void Merge(Adres mergeSource)
        {
            if (!IsEmptyMerge(mergeSource.Adres))
            {
                this.Adres = mergeSource.Adres;
            }
            if (!IsEmptyMerge(mergeSource.Fax))
            {
                Fax = mergeSource.Fax;
            }
            if (!IsEmptyMerge(mergeSource.Format))
            {
                this.Format = mergeSource.Format;
            }
            if (!IsEmptyMerge(mergeSource.Land))
            {
                this.Land = mergeSource.Land;
            }
            if (!IsEmptyMerge(mergeSource.Mail))
            {
                Mail = mergeSource.Mail;
            }
            if (!IsEmptyMerge(mergeSource.Naam1))
            {
                Naam1 = mergeSource.Naam1;
            }
            if (!IsEmptyMerge(mergeSource.Naam2))
            {
                Naam2 = mergeSource.Naam2;
            }
            if (!IsEmptyMerge(mergeSource.Plaats))
            {
                Plaats = mergeSource.Plaats;
            }
            if (!IsEmptyMerge(mergeSource.Postcode))
            {
                Postcode = mergeSource.Postcode;
            }
            if (!IsEmptyMerge(mergeSource.Staat))
            {
                Staat = mergeSource.Staat;
            }
            if (!IsEmptyMerge(mergeSource.Tel))
            {
                Tel = mergeSource.Tel;
            }
            // Type is copied unconditionally, even when every other source field is empty.
            Type = mergeSource.Type;
        }

        /// <summary>
        /// Only null and zero-length strings count as empty; any other non-null object is treated
        /// as a value to copy.
        /// </summary>
        private bool IsEmptyMerge(object o)
        {
            if (o == null)
            {
                return true;
            }
            if (o is string && ((string)o).Length == 0)
            {
                return true;
            }
            return false;
        }

        #region Constructors
        public Adres()
		{
		}

		public Adres(int id)
			: base(id)
		{
		}
		#endregion
	}
}

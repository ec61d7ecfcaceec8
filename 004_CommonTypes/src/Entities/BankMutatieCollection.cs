/*
 * Holds transaction lines with amount, dates and account data, and the collection that keeps them.
 * BankMutatieCollection stores BankMutatie items in the inherited list g and renumbers them. On
 * each read it builds fresh derived views from the items not marked Skip: the combined
 * RenterelMutaties and the distinct Criteria. Each BankMutatie turns the sign of its amount into
 * "af" or "bij", exposes its fields by name, and offers two text searches and two hash forms.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using MelriNor.Data;

using CommonTypes.Format;
using CommonTypes.Configuration;

namespace CommonTypes.Entities
{
	public class BankMutatieCollection : HierarchicalBaseEntityCollection
	{
		public MutatieCollection RenterelMutaties
		{
			get
			{
				// A new collection is built on every read, so adding to the result does not change
				// any BankMutatie; skipped items contribute nothing.
				MutatieCollection mc = new MutatieCollection();
				foreach (BankMutatie bm in g)
				{
					if (!bm.Skip)
					{
						mc.Add(bm.RenterelMutaties);
					}
				}
				return mc;
			}
		}

        public BankMutatie.BankMutatiesStatus Status;


        public void Insert(int index, BankMutatie item)
        {
            g.Insert(index, item);
        }

        public void SetLineNumbers()
        {
            // Sets both RegelNr and ID to the 1-based position, so the third item gets 3 and
            // Find(id) after this call returns the item at index id - 1.
            for (int i = 0; i < g.Count; i++)
            {
                this[i].RegelNr = this[i].ID = i + 1;
            }
        }

        public void RemoveSkips()
        {
            // Clears the Skip flag on every item, so all of them count again in RenterelMutaties
            // and Criteria.
            foreach (BankMutatie bm in g)
            {
                bm.Skip = false;
            }
        }

        public new BankMutatie this[int index]
        {
            get { return (BankMutatie)g[index]; }
            set { g[index] = value; }
        }

        public new BankMutatie Find(int id)
        {
            return (BankMutatie)base.Find(id);
        }

        public CriteriaCollection Criteria
        {
            get
            {
                // Takes the Regel of each non-skipped item once per Regel.ID, keeping the first
                // one seen in list order; items without a Regel are left out.
                CriteriaCollection cc = new CriteriaCollection();
                foreach (BankMutatie bm in g)
                {
                    if (!bm.Skip && bm.Regel != null && cc.Find(bm.Regel.ID) == null)
                    {
                        cc.Add(bm.Regel);
                    }
                }
                return cc;
            }
        }
    }
	public class BankMutatie : HierarchicalBaseEntity
	{
		public Rekeningkaart RekKaart;

		public bool Skip;

		public string Type;

		public string TypeCode;
        public Date ValutaDatum;
        public Date AfschriftDatum;
		public Decimal Bedrag;

		public string AfBij
		{
			// Null and negative amounts read as "af"; zero and positive ones read as "bij".
			get
			{
				if (Bedrag == null)
				{
					return "af";
				}
				if (Bedrag < 0)
				{
					return "af";
				}
				return "bij";
			}
			set
			{
				// The setter only changes the sign: "af" makes the amount negative and any other
				// value makes it positive, so 25 set to "af" becomes -25. With no Bedrag nothing
				// happens, and an amount of 0 still reads "bij" whatever is set.
				if (Bedrag != null)
				{
					if (value == "af")
					{
						Bedrag.Value = -Math.Abs(Bedrag.Value);
					}
					else
					{
						Bedrag.Value = Math.Abs(Bedrag.Value);
					}
				}
			}
		}

		public override object this[string entityName]
		{
			get
			{
                // Keys of the form "valutadatum.<name>", with the prefix in any case, go to that
                // Date with the prefix stripped; if the date is null the full key falls through to
                // the switch and then to the base.
                if (entityName.StartsWith("valutadatum.", StringComparison.OrdinalIgnoreCase) && ValutaDatum != null)
				{
					return ValutaDatum[entityName.Substring("valutadatum.".Length)];
				}
                if (entityName.StartsWith("afschriftdatum.", StringComparison.OrdinalIgnoreCase) && AfschriftDatum != null)
				{
                    return AfschriftDatum[entityName.Substring("afschriftdatum.".Length)];
				}
				// Plain names are matched case-sensitively and only in lower case.
				switch (entityName)
				{
					case "type":
						return Type;
					case "typecode":
						return TypeCode;
					case "valutadatum":
						return ValutaDatum;
                    case "afschriftdatum":
                        return AfschriftDatum;
					case "bedrag":
						return Bedrag;
					case "afbij":
						return AfBij;
					case "description":
						return Description;
					case "rek":
						return Rek;
					case "reknaam":
						return RekNaam;
					case "tgr":
						return Tgr;
					case "tgrnaam":
						return TgrNaam;
					case "volgnr":
						return VolgNr;
					case "boeknr":
						return BoekNr;
					case "valuta":
						return Valuta;
					case "kenmerk":
						return Kenmerk;
					case "regelnr":
						return RegelNr;
					default:
						return base[entityName];
				}
			}
		}




		public string Description;
		public string Rek;
		public string RekNaam;
		public string Tgr;
		public string TgrNaam;
		public int VolgNr;
		public int BoekNr;
		public string Valuta;
		public string Kenmerk;
		public int RegelNr;
		public Money Beschikbaar;
		public Criteria Regel;

        /// <summary>
		/// Zoek een tekst in de bank mutaties
		/// </summary>
		public bool FindText(string text)
		{
			// A comma is turned into a dot before parsing, and a positive number is compared with
			// the absolute amount, so "12,50" can find both +12.50 and -12.50.
			decimal nt = MelriNor.Conversions.StringToDecimal(text.Replace(",", "."));
			if (nt > 0 && Bedrag != null && Math.Abs(Bedrag.Value) == nt)
			{
				return true;
			}
			if (Description != null && Description.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (Rek != null && Rek.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (RekNaam != null && RekNaam.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (Tgr != null && Tgr.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (TgrNaam != null && TgrNaam.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			// BoekNr must equal the text exactly, not just contain it.
			if (BoekNr.ToString(CultureInfo.InvariantCulture) == text)
			{
				return true;
			}
			if (Kenmerk != null && Kenmerk.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Per-line list that starts empty; the collection's RenterelMutaties property merges these
		/// lists for all non-skipped lines.
		/// </summary>
		public MutatieCollection RenterelMutaties = new MutatieCollection();


		public Decimal AbsBedrag
		{
			get
			{
				// Returns a new Decimal holding the absolute value, or null when Bedrag is unset.
				if (Bedrag != null)
				{
					return new Decimal(Math.Abs(Bedrag.Value));
				}
                return null;
			}
		}

		public override int GetHashCode()
		{
			return 0 ^ ValutaDatum.GetHashCode() ^ TgrNaam.GetHashCode() ^ Tgr.GetHashCode() ^ Bedrag.GetHashCode() ^ AfBij.GetHashCode() ^ Description.GetHashCode();
		}

		public string GetHash()
		{
			// Builds a pipe-separated key of date, TgrNaam, Tgr, amount, AfBij and Description,
			// ending with a pipe. ValutaDatum and Bedrag must be set; null text fields become
			// empty segments.
			return "" + MelriNor.Conversions.ToXmlDate(ValutaDatum.Value) + "|" + TgrNaam + "|" + Tgr + "|" + MelriNor.Conversions.ToXmlDecimal(new Nullable<decimal>(Bedrag.Value)) + "|" + AfBij + "|" + Description + "|";
		}

        public enum BankMutatiesStatus
        {
            Empty,
            FileError,
            FileRead,
            FileEmpty
        }

        public static string NormalizeRekNr(string rekNr)
		{
			// Trims and removes dots, so " 12.34.56 " becomes "123456"; rekNr must not be null.
			return (rekNr.Trim().Replace(".", ""));
		}
        /// <summary>
        /// Unlike FindText(string), Rek and Tgr must equal the text after normalizing,
        /// case-insensitively, rather than contain it, so Rek "12.34.56" matches "123456". Kenmerk
        /// and BoekNr are not searched here.
        /// </summary>
        public bool FindText(string text, DataFormat df)
		{
            decimal nt = MelriNor.Conversions.StringToDecimal(text.Replace(",", "."));
			if (nt > 0 && Bedrag != null && Math.Abs(Bedrag.Value) == nt)
			{
				return true;
			}
			if (Description != null && Description.ToString(CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (RekNaam != null && RekNaam.ToString(CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
			if (TgrNaam != null && TgrNaam.ToString(CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
			{
				return true;
			}
            // Rekeningnummers kunnen als nummer, als naam, en als string met punten voorkomen.
			if (Rek != null && NormalizeRekNr(Rek).ToUpper(CultureInfo.InvariantCulture) == NormalizeRekNr(text).ToUpper(CultureInfo.InvariantCulture))
			{
				return true;
			}
			if (Tgr != null && NormalizeRekNr(Tgr).ToUpper(CultureInfo.InvariantCulture) == NormalizeRekNr(text).ToUpper(CultureInfo.InvariantCulture))
			{
				return true;
			}
			return false;
		}

        public BankMutatie()
		{
		}
	}
}

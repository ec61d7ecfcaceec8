/*
 * Holds one account card: running debit and credit totals, plus their VAT counterparts, that
 * RecalculateSaldo rebuilds from Mutaties. Saldo, SaldoBTW and Totaal are derived from those
 * totals on every read rather than stored. A dotted string indexer exposes all of these values by
 * name to reports and lookups, and FieldsToXml writes the totals next to the base fields. Equality
 * and hashing use only the card's classification and description fields, so two cards with
 * different amounts can still be equal. GetClauseEntity maps clause tags to ClauseEntity values,
 * and Children creates its RekeningkaartCollection on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using MelriNor.Data;
using MelriNor.Xml;

using CommonTypes.Clauses;

namespace CommonTypes.Entities
{
	[Serializable()]
	public class Rekeningkaart: RekeningkaartBase
	{

        /// <summary>
        /// Report holding this card; indexer keys "rapport.x" and "container.x" forward the part
        /// after the first dot to it.
        /// </summary>
        public Rapport Container;
		public Valuta Valuta;
		public DebCred DebCred;
        public int NietTotaliseren = 0;
        /// <summary>
        /// Saldo0 through Saldo90 start at zero, and in this class they are only read back through
        /// the indexer keys saldo0, saldo30, saldo60 and saldo90.
        /// </summary>
        public Money Saldo0 = new Money(0);
        public Money Saldo30 = new Money(0);
        public Money Saldo60 = new Money(0);
        public Money Saldo90 = new Money(0);
        /// <summary>
        /// Returned as-is by the indexer key "criteria".
        /// </summary>
        public string Criteria = "";

		/// <summary>
		/// Both hold non-negative sums after RecalculateSaldo: Debet adds the non-negative mutation
		/// amounts and Credit adds the magnitudes of the negative ones.
		/// </summary>
		public Money Debet = new Money(0);
		public Money Credit = new Money(0);
		public Money DebetBTW = new Money(0);
		public Money CreditBTW = new Money(0);

		/// <summary>
		/// Report codes; the indexer key "rapporten" converts each code to a string, collects them
		/// and returns the collection's ToString result.
		/// </summary>
		public List<B36> Rapporten = new List<B36>();


		public Rekeningkaart() : base(){ }
		public Rekeningkaart(Int32 id) : base(id) { }

		/// <summary>
		/// Hash mixes the same fields Equals compares, so cards equal by Equals hash alike.
		/// </summary>
		public override Int32 GetHashCode()
		{
			// Each set field is combined by XOR, so field order does not matter, and null fields
			// are skipped. Money totals, Container and ID are left out, matching Equals.
			Int32 h = 0;

			h ^= BalansVW.GetHashCode();
			if (BTWCode != (B36)null)
			{
				h ^= BTWCode.GetHashCode();
			}
			if (Code != (B36)null)
			{
				h ^= Code.GetHashCode();
			}
			if (DefaultDesc != null)
			{
				h ^= DefaultDesc.GetHashCode();
			}
			if (DefaultTgr != (B36)null)
			{
				h ^= DefaultTgr.GetHashCode();
			}
			if (Description != null)
			{
				h ^= Description.GetHashCode();
			}
			h ^= SubType.GetHashCode();
			h ^= Type.GetHashCode();
			return h;
		}
		/// <summary>
		/// Compares BalansVW, BTWCode, Code, DefaultDesc, DefaultTgr, Description, SubType and Type
		/// in that order and returns false at the first mismatch. A field that is null on both
		/// cards counts as equal. A non-Rekeningkaart or null obj gives false, and base equality is
		/// not consulted.
		/// </summary>
		public override Boolean Equals(object obj)
		{
			Rekeningkaart p = obj as Rekeningkaart;
			
			if (p != null)
			{
				Boolean l = true;

				l = BalansVW.Equals(p.BalansVW);
				if (!l)
				{
					return false;
				}
				if (BTWCode == (B36)null)
				{
					l = p.BTWCode == (B36)null;
				}
				else
				{
					l = BTWCode.Equals(p.BTWCode);
				}
				if (!l)
				{
					return false;
				}

				if (Code == (B36)null)
				{
					l = p.Code == (B36)null;
				}
				else
				{
					l = Code.Equals(p.Code);
				}
				if (!l)
				{
					return false;
				}

				if (DefaultDesc == null)
				{
					l = p.DefaultDesc == null;
				}
				else
				{
					l = DefaultDesc.Equals(p.DefaultDesc);
				}
				if (!l)
				{
					return false;
				}

				if (DefaultTgr == (B36)null)
				{
					l = p.DefaultTgr == (B36)null;
				}
				else
				{
					l = DefaultTgr.Equals(p.DefaultTgr);
				}
				if (!l)
				{
					return false;
				}

				if (Description == null)
				{
					l = p.Description == null;
				}
				else
				{
					l = Description.Equals(p.Description);
				}
				if (!l)
				{
					return false;
				}

				l = SubType.Equals(p.SubType);
				if (!l)
				{
					return false;
				}
				l = Type.Equals(p.Type);
				if (!l)
				{
					return false;
				}

				return l;
			}
			return false;
		}

		/// <summary>
		/// Two modes: with a root node, children are appended to it and root.InnerXml is returned;
		/// with a null root, the XML text is built as a string. Base fields come first, then
		/// parentid, then the amounts. Saldo and SaldoBTW are computed at this moment from the
		/// current totals.
		/// </summary>
		protected override String FieldsToXml(Node root)
		{
			if (root != null)
			{
                base.FieldsToXml(root);

                root.AppendChild("parentid", ParentID.ToString(CultureInfo.InvariantCulture));

				if (Debet != null)
				{
                    // Amounts are formatted with the invariant culture and any comma is turned
                    // into a dot, so the stored text uses a dot decimal separator.
                    root.AppendChild("debet", Debet.Value.ToString(CultureInfo.InvariantCulture).Replace(",",".")); //For now we make a '.' (dot) of a ',' (comma)(Aug23, 2006)
				}
				if (Credit != (Money)null)
				{
					root.AppendChild("credit", Credit.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
				}
                if (Saldo != null)
                {
                    root.AppendChild("saldo", Saldo.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
                }

				if (DebetBTW != (Money)null)
				{
					root.AppendChild("debetbtw", DebetBTW.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
				}
				if (CreditBTW != (Money)null)
				{
					root.AppendChild("creditbtw", CreditBTW.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
				}
				if (SaldoBTW != (Money)null)
				{
					root.AppendChild("saldobtw", SaldoBTW.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
				}
				return root.InnerXml;
			}
			else
			{
				// String mode passes the raw values to Utils.TaggedXmlValue, so their formatting
				// here depends on that helper rather than on the Replace calls above.
				StringBuilder xml = new StringBuilder();
                xml.Append(base.FieldsToXml(root));
                xml.Append(Utils.TaggedXmlValue("parentid", ParentID));

				if (Debet != null)
				{
					xml.Append(Utils.TaggedXmlValue("debet", Debet.Value));
				}
				if (Credit != null)
				{
					xml.Append(Utils.TaggedXmlValue("credit", Credit.Value));
				}
				if (Saldo != null)
				{
					xml.Append(Utils.TaggedXmlValue("saldo", Saldo.Value));
				}

				if (DebetBTW != null)
				{
					xml.Append(Utils.TaggedXmlValue("debetbtw", DebetBTW.Value));
				}
				if (CreditBTW != null)
				{
					xml.Append(Utils.TaggedXmlValue("creditbtw", CreditBTW.Value));
				}
				if (SaldoBTW != null)
				{
					xml.Append(Utils.TaggedXmlValue("saldobtw", SaldoBTW.Value));
				}
				return xml.ToString();
			}
		}

        
        
		/// <summary>
		/// A key starting with "valuta." (any case) goes to Valuta with its first 7 characters
		/// removed. Otherwise the key is split on '.', and only the first segment picks the
		/// case-sensitive branch. For example, "debet.x" still returns Debet, while "debcred.naam"
		/// returns DebCred["naam"].
		/// </summary>
		public override Object this[String entityName]
		{
			get
			{
                if (entityName.StartsWith("valuta.", StringComparison.OrdinalIgnoreCase) && Valuta != null)
				{
					return Valuta[entityName.Substring(7)];
                }
                String[] splitted = entityName.Split(".".ToCharArray());
                string en = splitted[0];
				switch (en)
				{
                    case "criteria":
                        return Criteria;
					case "debet":
						return Debet;
					case "credit":
						return Credit;
					case "saldo":
						return Saldo;
					case "debetbtw":
						return DebetBTW;
					case "creditbtw":
						return CreditBTW;
					case "saldobtw":
						return SaldoBTW;
					case "saldodebet":
                    	// With Credit 100 and Debet 40, Saldo is 60: "saldodebet" returns 60 and
                    	// "saldocredit" returns null. A Saldo of exactly 0 gives null for
                    	// "saldodebet" but a zero Money for "saldocredit".
                    	return Saldo.Value > 0 ? Saldo : null;
					case "saldocredit":
						return Saldo.Value <= 0 ? new Money(Saldo.Value * -1, Saldo.Code) : null;
					case "totaal":
						return Totaal;
					case "totaaldebet":
						return Debet;
					case "totaalcredit":
						return Credit;
					case "rapporten":
                        StringCollection sc1 = new StringCollection();
						foreach (B36 rp in Rapporten)
						{
							sc1.Add(rp.ToString());
						}
						return sc1.ToString();
                    case "multirek":
                        return MultiRek;
					case "debcred":
						if (splitted.Length > 1 && DebCred != null)
						{
							// Substring(8) strips "debcred." When DebCred is null, the dotted form
							// falls through and returns that null.
							return DebCred[entityName.Substring(8)];
						}
						return DebCred;
					case "subtypeshort":
                        return SubtypeShort;
					case "bvwshort":
                        return BVWShort;
                    case "saldo0":
                        return Saldo0;
                    case "saldo30":
                        return Saldo30;
                    case "saldo60":
                        return Saldo60;
                    case "saldo90":
                        return Saldo90;
					case "rapport":
					case "container":
						if (splitted.Length > 1 && Container != null)
						{
                            // Everything after the first dot is forwarded, so "rapport.a.b" asks
                            // Container for "a.b".
                            return Container[entityName.Substring(entityName.IndexOf('.')+1)];
						}
						return Container;
					default:
                        // A key like "name/field" first looks up "name" through this same indexer,
                        // then reads "field" as text from the root of the Document it returns. Any
                        // non-null value that is not a Document throws InvalidCastException.
                        if (entityName.Contains("/"))
                        {
                            Int32 index = entityName.IndexOf("/", StringComparison.OrdinalIgnoreCase);
                            String name = entityName.Substring(0, index);
                            String field = entityName.Substring(index + 1);
                            Document doc1 = (Document)this[name];
                            if (doc1 != null)
                            {
                                return doc1.Root.GetText(field);
                            }
                            return null;
                        }
					    return base[entityName];
				}
			}
		}

        /// <summary>
        /// Gives a label only for Debiteur and Crediteur cards with one of the three listed
        /// subtypes; every other combination yields an empty string.
        /// </summary>
        public string SubtypeShort
        {
            get
            {
                if (Type == RekeningkaartType.Debiteur || Type == RekeningkaartType.Crediteur)
                {
                    switch (SubType)
                    {
                        case RekeningkaartSubtype.BinnenEU:
                            return "Binnen EU";
                        case RekeningkaartSubtype.Binnenland:
                            return "Binnenland";
                        case RekeningkaartSubtype.BuitenEU:
                            return "Buiten EU";
                    }
                }
                return "";
            }
        }

        public string BVWShort
        {
            get
            {
                switch (BalansVW)
                {
                    case BalansVW.Balans:
                        return "Balans";
                    case BalansVW.VerliesWinst:
                        return "Verlies & winst";
                }
                return "";
            }
        }

        /// <summary>
        /// Read straight from Mutaties each time, so it needs Mutaties to be set.
        /// </summary>
        public Boolean MultiRek
        {
            get
            {
                return Mutaties.MultiRek;
            }
        }


		/// <summary>
		/// Tags not listed here are resolved by the base class. "subtypeshort" and "balansvwshort"
		/// map to the underlying SubType and BalansVW entities.
		/// </summary>
		public override ClauseEntity GetClauseEntity(String tag)
		{
			switch (tag)
			{
				case "reknr":
					return ClauseEntity.RekNr;
				case "tgrnr":
					return ClauseEntity.TgrNr;
				case "boeknr":
					return ClauseEntity.BoekNr;
				case "bedrag":
					return ClauseEntity.Bedrag;
				case "btw":
					return ClauseEntity.Btw;
				case "datum":
					return ClauseEntity.Datum;
				case "afschriftnr":
					return ClauseEntity.AfschriftNr;
				case "originalbedrag":
					return ClauseEntity.OriginalBedrag;
				case "originalvaluta":
					return ClauseEntity.OriginalValuta;
				case "boekjaar":
					return ClauseEntity.Boekjaar;
				case "periode":
					return ClauseEntity.Periode;
				case "status":
					return ClauseEntity.Status;
				case "openingsbalans":
					return ClauseEntity.Openingsbalans;
                case "subtypeshort":
                    return ClauseEntity.SubType;
                case "balansvwshort":
                    return ClauseEntity.BalansVW;
                case "created":
                    return ClauseEntity.Created; 
				default:
					return base.GetClauseEntity(tag);
			}
		}


		/// <summary>
		/// Has the opposite sign of Saldo: with Debet 40 and Credit 100, Totaal is -60 and Saldo is
		/// 60.
		/// </summary>
		public Money Totaal
		{
			get
			{
				return Debet - Credit;
	
			}
		}

		/// <summary>
		/// Reflects whatever Debet and Credit hold now, that is, the last RecalculateSaldo or any
		/// direct assignment to those fields.
		/// </summary>
		public Money Saldo
		{
			get
			{
				return Credit - Debet;
			}
		}

		public Money SaldoBTW
		{
			get
			{
				return CreditBTW - DebetBTW;
			}
		}

        /// <summary>
        /// Zeroes all four totals, then walks Mutaties in order. A negative amount is subtracted
        /// from Credit, which adds its magnitude; any other amount goes to Debet. Btw is split the
        /// same way, independently of the amount. Each mutation receives the running Debet minus
        /// Credit. For amounts +50, -20, +10 the mutation saldos become 50, 30 and 40, leaving
        /// Debet 60, Credit 20 and card Saldo -20.
        /// </summary>
        public void RecalculateSaldo()
		{
            Debet = new Money(0);
            DebetBTW = new Money(0);
            Credit = new Money(0);
            CreditBTW = new Money(0);

            foreach (Mutatie m in Mutaties)
			{
				if (m.Bedrag < 0)
				{
					Credit -= m.Bedrag;
				}
				else
				{
					Debet += m.Bedrag;
				}
				if (m.Btw < 0)
				{
					CreditBTW -= m.Btw;
				}
				else
				{
					DebetBTW += m.Btw;
				}
				m.Saldo = Debet - Credit;
			}
        }

        /// <summary>
        /// Case-insensitive substring search, done by uppercasing both sides with the invariant
        /// culture, over BTWCode, Code and Description in that order. An empty text matches as soon
        /// as any of those is non-null, and a null text throws.
        /// </summary>
        public bool FindText(string text)
        {
            // Zoek in BtwCode
            if (BTWCode != null && BTWCode.ToString().ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            // Zoek in Code
            if (Code != null && Code.ToString().ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            // Zoek in Description
            if (Description != null && Description.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
                return true;
            else
                return false;
        }

		public bool IsDebiteurCrediteur
		{
			get
			{
				if (Type == RekeningkaartType.Crediteur || Type == RekeningkaartType.Debiteur)
				{
					return true;
				}
				return false;
			}
		}

		#region Heritage
		/// <summary>
		/// The collection is created on first access and then reused, so this getter never returns
		/// null.
		/// </summary>
		public override HierarchicalBaseEntityCollection Children
		{
			get
			{
				if (_children == null)
				{
					_children = new RekeningkaartCollection();
				}
				return _children;
			}
		}
		#endregion


	}
}

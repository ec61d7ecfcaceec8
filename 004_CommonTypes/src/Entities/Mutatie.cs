/*
 * Extends MutatieBase with values derived from a booking's amounts and its two accounts, Rek and
 * Tgr. The sign of Bedrag carries debit or credit: DC, Debet, Credit, the Abs properties and Swap
 * all read or change that sign rather than a separate flag. Type classifies the booking from the
 * kinds of both accounts, and StatusShort, FactuurBedrag and HasBtw build on it. The string
 * indexer and GetClauseEntity map lowercase tags to these derived values, passing dotted tags into
 * DebCred or Container and unknown tags to the base class. Equals and GetHashCode cover the same
 * fourteen fields, and FieldsToXml adds dc and type to the base XML.
 */
namespace CommonTypes.Entities
{
	using System;
	using System.Text;
	using MelriNor.Xml;
	using MelriNor.Data;
	using CommonTypes.Clauses;
	using CommonTypes.Format;
	using System.Globalization;

	/// <summary>
	/// Mutatie  source object
	/// </summary>
	[Serializable]
	public class Mutatie : MutatieBase
	{
		public int Prio;
		public Money Saldo;
		public DebCred DebCred; // Debiteur/Crediteur
        /// <summary>
        /// Returned under the "container" tag; a dotted tag such as "container.x" is forwarded to
        /// its indexer with the prefix stripped.
        /// </summary>
        public Rekeningkaart Container;
        /// <summary>
        /// Starts at zero, so FactuurSaldo equals the full FactuurBedrag until a payment total is
        /// assigned here.
        /// </summary>
        public Money FactuurBetaald = new Money(0);
        public string Temp = "";

		#region constructors

        public Mutatie() : base() { }
        public Mutatie(int id) : base(id) { }

		#endregion
		
		#region public methods

		/// <summary>
		/// XORs the hashes of the same fourteen fields that Equals compares, leaving out null ones,
		/// so two objects Equals calls equal get equal hashes as long as each field's own Equals
		/// and GetHashCode agree. Prio, Saldo, DebCred, Container, FactuurBetaald and Temp play no
		/// part. Because XOR cancels, two fields with the same hash contribute nothing together.
		/// </summary>
		public override int GetHashCode()
		{
            int hashcode = 0;

            hashcode ^= AfschriftNr.GetHashCode();

            if (Bedrag != null)
                hashcode ^= Bedrag.GetHashCode();

            hashcode ^= Boekjaar.GetHashCode();
            
            hashcode ^= BoekNr.GetHashCode();

            if (Btw != null)
                hashcode ^= Btw.GetHashCode();

            if (Datum != null)
                hashcode ^= Datum.GetHashCode();

            if (Description != null)
                hashcode ^= Description.GetHashCode();

            if (Extra != null)
                hashcode ^= Extra.GetHashCode();

            if (OriginalBedrag != null)
                hashcode ^= OriginalBedrag.GetHashCode();

            if (OriginalBtw != null)
                hashcode ^= OriginalBtw.GetHashCode();

            if (OriginalValuta != null)
                hashcode ^= OriginalValuta.GetHashCode();

            hashcode ^= Periode.GetHashCode();

            if (RekNr != null)
                hashcode ^= RekNr.GetHashCode();

            if (TgrNr != null)
                hashcode ^= TgrNr.GetHashCode();

            return hashcode;
		}

		/// <summary>
		/// Returns false for null or any object that is not a Mutatie, then compares the fields one
		/// at a time and returns false at the first mismatch. For reference fields a null on this
		/// side matches only a null on the other; a non-null side uses that field's own Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			Mutatie tF = obj as Mutatie;

			if (tF != null)
			{
				bool bNull = true;

				bNull = this.AfschriftNr.Equals(tF.AfschriftNr);
				if (!bNull)
					return false;

                if (Bedrag == null)
                {
                    bNull = tF.Bedrag == null;
                }
                else
                {
                    bNull = this.Bedrag.Equals(tF.Bedrag);
                }
				if (!bNull)
					return false;

				bNull = this.Boekjaar.Equals(tF.Boekjaar);
				if (!bNull)
					return false;

				bNull = this.BoekNr.Equals(tF.BoekNr);
				if (!bNull)
					return false;

                if (Btw == null)
                {
                    bNull = tF.Btw == null;
                }
                else
                {
                    bNull = this.Btw.Equals(tF.Btw);
                }
				if (!bNull)
					return false;

                if (Datum == null)
                {
                    bNull = tF.Datum == null;
                }
                else
                {
                    bNull = this.Datum.Equals(tF.Datum);
                }
				if (!bNull)
					return false;

				if (Description == null)
				{
					bNull = tF.Description == null;
				}
				else
				{
					bNull = this.Description.Equals(tF.Description);
				}
				if (!bNull)
					return false;

                if (Extra == null)
                {
                    bNull = tF.Extra == null;
                }
                else
                {
                    bNull = this.Extra.Equals(tF.Extra);
                }
                if (!bNull)
                    return false;

                if (OriginalBedrag == null)
                {
                    bNull = tF.OriginalBedrag == null;
                }
                else
                {
                    bNull = this.OriginalBedrag.Equals(tF.OriginalBedrag);
                }
                if (!bNull)
                    return false;

                if (OriginalBtw == null)
                {
                    bNull = tF.OriginalBtw == null;
                }
                else
                {
                    bNull = this.OriginalBtw.Equals(tF.OriginalBtw);
                }
                if (!bNull)
                    return false;

				if (OriginalValuta == null)
				{
					bNull = tF.OriginalValuta == null;
				}
				else
				{
					bNull = this.OriginalValuta.Equals(tF.OriginalValuta);
				}
				if (!bNull)
					return false;

				bNull = this.Periode.Equals(tF.Periode);
				if (!bNull)
					return false;

				if (RekNr == null)
				{
					bNull = tF.RekNr == null;
				}
				else
				{
					bNull = this.RekNr.Equals(tF.RekNr);
				}
				if (!bNull)
					return false;

				if (TgrNr == null)
				{
					bNull = tF.TgrNr == null;
				}
				else
				{
					bNull = this.TgrNr.Equals(tF.TgrNr);
				}
				if (!bNull)
					return false;

				// Every comparison passed, so bNull is true here.
				return bNull;
			}

			return false;
		}

		/// <summary>
		/// Bedrag and Btw take the given currency code, while OriginalBedrag and OriginalBtw take
		/// the object's own OriginalValuta, so the argument does not reach the original amounts.
		/// Null amounts are skipped.
		/// </summary>
		public void SetValutas(string valuta)
		{
            if (Bedrag != null)
                Bedrag.Code = valuta;
            
            if (Btw != null)
                Btw.Code = valuta;
            
            if (OriginalBedrag != null)
                OriginalBedrag.Code = OriginalValuta;
            
            if (OriginalBtw != null)
                OriginalBtw.Code = OriginalValuta;
		}
		#endregion

		#region public properties

        /// <summary>
        /// Read from the sign of Bedrag: 'C' only when it is negative, 'D' for zero, positive or a
        /// null Bedrag. Setting 'C' makes Bedrag and Btw negative and any other character makes
        /// both non-negative, e.g. Bedrag -50 with DC = 'D' becomes 50. A zero Bedrag stays zero
        /// and still reads 'D' after setting 'C', and with Bedrag null the setter changes nothing,
        /// not even Btw.
        /// </summary>
        public char DC
        {
            get{
                if (Bedrag == null)
                {
                    return 'D';
                }
                else
                {
                    if (Bedrag.Value < 0)
                    {
                        return 'C';
                        
                    }
                    else
                    {
                        return 'D';                       
                    }
                }
            }

            set
            {
                if (Bedrag != null)
                {
                    if (value == 'C')
                    {
                        Bedrag.Value = -System.Math.Abs(Bedrag.Value);
                        if (Btw != null)
                            Btw.Value = -System.Math.Abs(Btw.Value);
                        
                    }
                    else
                    {
                        Bedrag.Value = System.Math.Abs(Bedrag.Value);
                        if (Btw != null)
                            Btw.Value = System.Math.Abs(Btw.Value);
                    }
                }
            }
        }
        /// <summary>
        /// The getter returns a new Money holding the magnitude and code of Bedrag, so changing it
        /// leaves Bedrag alone; null when Bedrag is null. The setter stores the value as given,
        /// sign included, so DC, Debet and Credit follow the sign of what was assigned.
        /// </summary>
        public Money AbsBedrag
        {
            get
            {
                if (Bedrag != null)
                {
                    return new Money(System.Math.Abs(this.Bedrag.Value), this.Bedrag.Code);
               }
               return null;

            }

            set
            {
                Bedrag = value;
            }

        }

        /// <summary>
        /// Same pattern as AbsBedrag for OriginalBedrag: a new non-negative Money on read, the
        /// assigned value stored with its sign on write.
        /// </summary>
        public Money OriginalAbsBedrag
        {
            get
            {
                if (OriginalBedrag != null)
                {
                    return new Money(System.Math.Abs(this.OriginalBedrag.Value), this.OriginalBedrag.Code);
                }
                return null;

            }

            set
            {
                OriginalBedrag = value;
            }
        }

        /// <summary>
        /// Magnitude of OriginalBtw as a new Money, or null; the setter assigns OriginalBtw with
        /// its sign unchanged.
        /// </summary>
        public Money OriginalAbsBtw
        {
            get
            {
                if (OriginalBtw != null)
                {
                    return new Money(Math.Abs(this.OriginalBtw.Value), this.OriginalBtw.Code);
                }
                return null;

            }

            set
            {
                OriginalBtw = value;
            }
        }

        /// <summary>
        /// Unlike the other Abs setters, this one forces the sign: Btw is built from the value and
        /// given the sign of Bedrag, so with Bedrag -100 assigning 21 gives Btw -21. Bedrag must be
        /// set before this setter runs, since its Value is read without a null check.
        /// </summary>
        public Money AbsBtw
        {
            get
            {
                if (Btw != null)
                {
                    return new Money(System.Math.Abs(this.Btw.Value), this.Btw.Code);
                }
                return null;
            }

            set
            {
                this.Btw = new Money(value);

                if (Bedrag.Value < 0)
                    this.Btw.Value = System.Math.Abs(this.Btw.Value) * -1;
                else
                    this.Btw.Value = System.Math.Abs(this.Btw.Value);
            }
        }

        /// <summary>
        /// Picks whichever of the two accounts is a debtor or creditor; Rek wins when both are, and
        /// null comes back when neither is or both are missing.
        /// </summary>
        public Rekeningkaart RekDebCred
        {
            get
            {
                if (this.Rek != null)
                {
                    if (this.Rek.Type == RekeningkaartType.Crediteur ||
                        this.Rek.Type == RekeningkaartType.Debiteur)
                    {
                        return this.Rek;
                    }
                }
                if (this.Tgr != null)
                {
                    if (this.Tgr.Type == RekeningkaartType.Crediteur ||
                        this.Tgr.Type == RekeningkaartType.Debiteur)
                    {
                        return this.Tgr;
                    }
                }
                return null;
            }
        }
                 
        /// <summary>
        /// One-letter payment status, only for bookings whose computed Type is Factuur or Betaling;
        /// any other type or status gives an empty string.
        /// </summary>
        public string StatusShort
        {
            get
            {

                if (this.Type == MutatieType.Factuur || Type == MutatieType.Betaling)
                {
                    switch (this.Status)
                    {
                        case MutatieStatus.Betaald:
                            return "B";
                        case MutatieStatus.Deelsbetaald:
                            return "D";
                        case MutatieStatus.Onbetaald:
                            return "O";
                        default:
                            return "";
                    }

                }
                return "";
            }

        }

		/// <summary>
		/// Two modes: with a root node the base fields and then dc and type are appended as child
		/// elements and the node's inner XML is returned; without one, the same fields are
		/// concatenated as tagged strings. Type is written as its integer enum value, not its name.
		/// </summary>
		protected override string FieldsToXml(Node root)
		{
			if (root != null)
			{
				base.FieldsToXml(root);
				root.AppendChild("dc", DC.ToString(CultureInfo.InvariantCulture));
				root.AppendChild("type", ((int)this.Type).ToString(CultureInfo.InvariantCulture));

				return root.InnerXml;

			}

			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

			stringBuilder.Append(base.FieldsToXml(root));
			stringBuilder.Append(MelriNor.Xml.Utils.TaggedXmlValue("dc", DC));
			stringBuilder.Append(MelriNor.Xml.Utils.TaggedXmlValue("type", (int) this.Type));

			return stringBuilder.ToString();
		}

        /// <summary>
        /// Splits the tag on dots and switches on the first part, which is matched exactly, so tags
        /// must be lowercase to hit these cases. For debcred and container with more parts and a
        /// non-null target, the rest after the prefix goes to that object's indexer, e.g.
        /// "debcred.naam" becomes DebCred["naam"]; otherwise the object itself is returned,
        /// possibly null. Any other first part goes to the base indexer with the full, unsplit tag.
        /// </summary>
        public override object this[string entityName]
        {
            get
            {
                string[] tag = entityName.Split(".".ToCharArray());

                switch (tag[0])
                {
                    case "dc": return DC;
                    case "absbedrag": return AbsBedrag;
                    case "absbtw": return AbsBtw;
                    case "debet": return this.Debet;
                    case "credit": return this.Credit;
                    case "type": return this.Type;
                    case "saldo": return this.Saldo;
                    case "statusshort": return this.StatusShort;
                    case "factuurbedrag" : return this.FactuurBedrag;
                    case "factuurbetaald" : return this.FactuurBetaald;
                    case "factuursaldo" : return this.FactuurSaldo;
                    case "factuurdagen" : return this.FactuurDagen;
                
                    case "debcred":
                        if (tag.Length > 1 && this.DebCred != null )
                            return DebCred[entityName.Substring("debcred.".Length)];
                        else
                            return DebCred;

                    case "container" :
                        if (tag.Length > 1 && this.Container != null)
                            return Container[entityName.Substring("container.".Length)];
                        else
                            return Container;
                    default:  return base[entityName];           
                    
                }
            }
        }

        /// <summary>
        /// Whole days from Datum to ProgramDate, rounded down: 10.5 days gives 10, and a Datum half
        /// a day after ProgramDate gives -1. Datum must be non-null.
        /// </summary>
        public int FactuurDagen
        {
            get
            {                
                return ((int) System.Math.Floor((ProgramDate.Value - Datum.Value).TotalDays));
            }
        }

        /// <summary>
        /// Uses Money subtraction; for anything other than a Factuur, FactuurBedrag is zero, so the
        /// result is minus FactuurBetaald.
        /// </summary>
        public Money FactuurSaldo
        {
            get
            {

                return FactuurBedrag - FactuurBetaald;

            }
        }

        /// <summary>
        /// For a Factuur this returns the Bedrag instance itself, signed; every other type gets a
        /// new zero Money.
        /// </summary>
        public Money FactuurBedrag
        {
            get
            {
                if (this.Type == MutatieType.Factuur)
                {
                    return Bedrag;
                }
                return new Money(0);
            }
        }

        /// <summary>
        /// Type is answered here because it is computed from the accounts rather than stored; every
        /// other key is left to the base class.
        /// </summary>
        public override  object this[ CommonTypes.Clauses.ClauseEntity key ]
		{
			get
			{
				if (key == ClauseEntity.Type)
				{
					return this.Type;
				}
				
				return base[key];
			}
		}

        /// <summary>
        /// The display tags dispbedrag and dispbtw map to the same clause entities as absbedrag and
        /// absbtw; unlisted tags fall through to the base mapping.
        /// </summary>
        public override CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
		{
			switch (tag)
			{
                case "absbedrag":
                case "dispbedrag":
                    return CommonTypes.Clauses.ClauseEntity.AbsBedrag;
                case "absbtw":
                case "dispbtw":
                    return CommonTypes.Clauses.ClauseEntity.AbsBtw;
                case "type" :
                    return CommonTypes.Clauses.ClauseEntity.Type;
                case "created":
					return CommonTypes.Clauses.ClauseEntity.Created;
				case "modified":
					return CommonTypes.Clauses.ClauseEntity.Modified;        
				default:
					return base.GetClauseEntity(tag);
			}
		}
		
		/// <summary>
		/// Anders when either account is missing. Otherwise the pair is tried as (Rek, Tgr) and, if
		/// that gives Anders, as (Tgr, Rek), so for most pairs the side each account is on does not
		/// matter. Example: Rek Grootboek and Tgr Debiteur gives Anders first, then Factuur on the
		/// reversed call.
		/// </summary>
		public MutatieType Type
		{
			get
			{

				if (this.Rek == null || this.Tgr == null)
					return MutatieType.Anders;

				RekeningkaartType rType = this.Rek.Type;   
				RekeningkaartType tType = this.Tgr.Type;   

				MutatieType mType = MutatieType.Anders;

                mType = GetMutatieType(rType, tType);

                if (mType == MutatieType.Anders)
                {
                    mType = GetMutatieType(tType, rType);
                }

				return mType;
			}
		}

        /// <summary>
        /// Classifies an ordered pair of account kinds, the first being the leading side. A debtor
        /// with Grootboek, Verkoop, VerkoopSplitsing, Openingsbalans or Overboek, or a creditor
        /// with Grootboek, Inkoop, InkoopSplitsing, Openingsbalans or Overboek, is a Factuur; KBG
        /// or Overboek against a debtor or creditor is a Betaling; a split account against Overboek
        /// or its own purchase or sales kind is a FactuurSplitsing. Order matters: (Debiteur,
        /// Overboek) gives Factuur while (Overboek, Debiteur) gives Betaling, so Type's result for
        /// that pair depends on which account is Rek.
        /// </summary>
        public static MutatieType GetMutatieType(RekeningkaartType r, RekeningkaartType t)
        {
            MutatieType mType = MutatieType.Anders;

            if (r == RekeningkaartType.Debiteur &&
                (t == RekeningkaartType.Grootboek ||
                t == RekeningkaartType.Verkoop ||
                t == RekeningkaartType.VerkoopSplitsing ||
                t == RekeningkaartType.Openingsbalans ||
                t == RekeningkaartType.Overboek))
            {
                mType = MutatieType.Factuur;
            }
            else
                if (r == RekeningkaartType.Crediteur &&
                    (t == RekeningkaartType.Grootboek ||
                    t == RekeningkaartType.Inkoop ||
                    t == RekeningkaartType.InkoopSplitsing ||
                    t == RekeningkaartType.Openingsbalans ||
                    t == RekeningkaartType.Overboek))
            {
                mType = MutatieType.Factuur;
            }
            else
                if (r == RekeningkaartType.KBG || r == RekeningkaartType.Overboek)
            {
                if (t == RekeningkaartType.Debiteur || t == RekeningkaartType.Crediteur)
                {
                    mType = MutatieType.Betaling;
                }
            }
            else if ( r == RekeningkaartType.InkoopSplitsing 
                    && (t == RekeningkaartType.Overboek || t == RekeningkaartType.Inkoop ))
            {
                mType = MutatieType.FactuurSplitsing;
            }
            else if (r == RekeningkaartType.VerkoopSplitsing
                && (t == RekeningkaartType.Overboek || t == RekeningkaartType.Verkoop))
            {
                mType = MutatieType.FactuurSplitsing;
            }
            return mType;
        
        }

        /// <summary>
        /// Starts by assuming VAT on both sides; an account with a null BTWCode, or one whose Value
        /// is 0, clears its own side, and a missing account leaves its side true. Any debtor or
        /// creditor that is not Binnenland, on Rek, on Tgr or, for a FactuurSplitsing, on the
        /// parent's Rek, clears both sides. The result is true if either side survives, e.g. a
        /// Binnenland debtor with code 0 against a Verkoop account with a non-zero code gives true.
        /// With both accounts null it returns true.
        /// </summary>
        public bool HasBtw
        {
            get
            {
                bool rekbtw = true;
                bool tgrbtw = true;

                if (this.Rek != null)
                {
                    if (this.Rek.BTWCode == null)
                    {
                        rekbtw = false;
                    }
                    else if (this.Rek.BTWCode.Value == 0)
                    {
                        rekbtw = false;
                    }
                    
                }
                if (this.Tgr != null)
                {
                    if (this.Tgr.BTWCode == null)
                    {
                        tgrbtw = false;
                    }
                    else if (this.Tgr.BTWCode.Value == 0)
                    {
                        tgrbtw = false;
                    }
                }

                if (this.Rek != null)
                {
                    if (this.Rek.Type == RekeningkaartType.Debiteur ||
                        this.Rek.Type == RekeningkaartType.Crediteur)
                    {
                        if (this.Rek.SubType != RekeningkaartSubtype.Binnenland)
                        {
                            rekbtw = false;
                            tgrbtw = false;
                        }
                    }
                }
                if (this.Tgr != null)
                {
                    if (this.Tgr.Type == RekeningkaartType.Debiteur ||
                        this.Tgr.Type == RekeningkaartType.Crediteur)
                    {
                        if (this.Tgr.SubType != RekeningkaartSubtype.Binnenland)
                        {
                            rekbtw = false;
                            tgrbtw = false;

                        }
                    }
                }

                if (Type == MutatieType.FactuurSplitsing &&
                    Parent != null)
                {
                    // Only the parent's Rek is checked, and only when the parent is itself a
                    // Mutatie.
                    Mutatie split = Parent as Mutatie;

                    if (split != null &&
                        split.Rek != null )
                    {
                        if (split.Rek.Type == RekeningkaartType.Debiteur ||
                            split.Rek.Type == RekeningkaartType.Crediteur)
                        {
                            if (split.Rek.SubType != RekeningkaartSubtype.Binnenland)
                            {
                                rekbtw = false;
                                tgrbtw = false;
                            }
                        }
                    }
                    
                }

                if (rekbtw || tgrbtw)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Rek and RekNr are saved first because they are overwritten before Tgr and TgrNr receive
        /// them. Bedrag and Btw are replaced by new negated Money objects with the same code, so DC
        /// flips, while OriginalBedrag and OriginalBtw keep their sign. Type mostly stays the same
        /// since it tries both orders, but an Overboek–Debiteur pair switches between Factuur and
        /// Betaling.
        /// </summary>
        public void Swap()
        {

            Rekeningkaart rek = this.Rek;
            B36 reknr = this.RekNr;
            if (Tgr == null)
            {
                this.Rek = null;
            }
            else
            {
            this.Rek = Tgr;
            }
            if (TgrNr == null)
            {
                this.RekNr = null;
            }
            else
            {
            this.RekNr = TgrNr;
            }
            this.Tgr = rek;
            this.TgrNr = reknr;

                if (Bedrag != null)
                    this.Bedrag = new Money(this.Bedrag.Value * -1, this.Bedrag.Code);

                if (Btw != null)
                    this.Btw = new Money(this.Btw.Value * -1, this.Btw.Code);
                
        }

        /// <summary>
        /// Bedrag itself when it is zero or positive, otherwise null; together with Credit, exactly
        /// one of the two is non-null whenever Bedrag is set.
        /// </summary>
        public Money Debet
        {
            get
            {
                if (Bedrag == null || Bedrag < 0)
                {
                    return null;
                }
                return Bedrag;
            }
        }

        /// <summary>
        /// A new Money with the sign removed, only for a negative Bedrag; zero counts as debit, so
        /// Credit is null for it. Example: Bedrag -30 gives Credit 30 and Debet null.
        /// </summary>
        public Money Credit
        {
            get
            {
                if (Bedrag == null || Bedrag.Value >= 0)
                {
                    return null;
                }
                return new Money(this.Bedrag.Value * -1 , this.Bedrag.Code);
            }
        }

        /// <summary>
        /// Commas become dots before parsing, so "12,50" is read as 12.50 and matches any of the
        /// four amounts with that magnitude, e.g. a Bedrag of -12.50. Only a parsed value above
        /// zero triggers the amount checks. After that the text is compared case-insensitively and
        /// in full against BoekNr, the codes of Rek and Tgr, RekNr and TgrNr, while Description
        /// need only contain it. The first match returns true.
        /// </summary>
        public bool FindText(string text, DataFormat df)
        {
            decimal r = MelriNor.Conversions.StringToDecimal(text.Replace(",", "."));
            if (r > 0)
            {
                if (this.Bedrag != null && System.Math.Abs(this.Bedrag.Value) == r)
                {
                    return true;
                }
                if (this.Btw != null && System.Math.Abs(this.Btw.Value) == r)
                {
                    return true;
                }
                if (this.OriginalBedrag != null && System.Math.Abs(this.OriginalBedrag.Value) == r)
                {
                    return true;
                }
                if (this.OriginalBtw != null && System.Math.Abs(this.OriginalBtw.Value) == r)
                {
                    return true;
                }
            }
            if (this.BoekNr.ToString(CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture) == text.ToUpper(CultureInfo.InvariantCulture))
            {
                return true;
            }
            if (this.Description != null
                && this.Description.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (this.Rek != null
                && this.Rek.Code.ToString().ToUpper(CultureInfo.InvariantCulture) == text.ToUpper(CultureInfo.InvariantCulture))
            {
                return true;
            }
            if (this.Tgr != null
                && this.Tgr.Code.ToString().ToUpper(CultureInfo.InvariantCulture) == text.ToUpper(CultureInfo.InvariantCulture))
            {
                return true;
            }

            if (this.RekNr != null
                && this.RekNr.ToString().ToUpper(CultureInfo.InvariantCulture) == text.ToUpper(CultureInfo.InvariantCulture))
            {
                return true;
            }
            if (this.TgrNr != null
                && this.TgrNr.ToString().ToUpper(CultureInfo.InvariantCulture) == text.ToUpper(CultureInfo.InvariantCulture))
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Gives base code a typed MutatieCollection whenever it needs a collection for this
        /// entity.
        /// </summary>
        public override BaseEntityCollection CreateCollection()
        {
            return new MutatieCollection();    
        }

        /// <summary>
        /// Created on first access and kept in _children, so the getter never returns null and
        /// later reads share the same collection.
        /// </summary>
        public override HierarchicalBaseEntityCollection Children
        {
            get
            {
                if (_children == null)
                {
                    _children = new MutatieCollection();
                }

                return _children;
            }

        }
    }
}

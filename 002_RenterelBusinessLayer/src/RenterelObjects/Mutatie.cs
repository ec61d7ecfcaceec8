/*
 * Business logic for bookkeeping mutations, layered on a MutatieTable reached through DLTable and
 * on the shared Administratie for accounts, booking years, currency and dates. After rows are
 * selected, the PostSelect overrides fill in linked accounts, the booking year and currency codes.
 * The CreateEmptyItem overloads supply defaults for new mutations. FromDisplayString and
 * GetDefaultValue turn field-name/string pairs into entity values and back. The
 * outstanding-invoice helpers build clause trees and query Rekeningschema.SelectMutaties, then use
 * the resulting collection's Saldo or first description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Data;
using MelriNor;
using MelriNor.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes;
using Renterel.DataLayer.Tables;
using DateTime = System.DateTime;
using Decimal = System.Decimal;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public partial class Mutatie : MutatieBase
	{
        private Int32 ImportCount;
        public MutatieCollection Cache = new MutatieCollection();
		
		public Mutatie(Administratie blRoot, MutatieTable table) : base(blRoot, table)
		{
		}

        // Own methods

        public void SetOB(IntCollection ids)
        {
            // Remove(0) is called on the caller's own collection before it reaches the table, so
            // the caller sees that change as well.
            ids.Remove(0);
            DLTable.SetOB(ids);
            // Runs after the table update so that anything cached from earlier selects is dropped.
            ClearCache();
        }

        /// <summary>
        /// Same steps as SetOB, but calls the table's RemoveOB.
        /// </summary>
        public void RemoveOB(IntCollection ids)
        {
            ids.Remove(0);
            DLTable.RemoveOB(ids);
            ClearCache();
        }

		/// <summary>
		/// Returns false when SystemRecordsOnly holds. Otherwise it returns true only if at least
		/// one non-deleted row has a ParentID other than 0. SelectID gets 1 as its second argument,
		/// and only whether its result is empty matters.
		/// </summary>
		public override bool CanImport()
        {
            if (SystemRecordsOnly())
                return false; // Don't import if system records

            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, 0, ClauseMatchType.NotEqual));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            if (SelectID(q, 1).Count > 0)
                return true;
            else
                return false;
		}

        /// <summary>
        /// base.Init runs first; booking years are then filled in only when
        /// Administratie.ImportExport is false.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if(!Administratie.ImportExport)
                this.CreateBoekjaren();
        }

		/// <summary>
		/// Creates a booking-year record for each year used by mutations that has no row in the
		/// booking-year table. For example, mutation years 2021, 2022 and 2023 against table years
		/// 2021 and 2023 create only 2022. Both lists are sorted before the lookup, and a negative
		/// Find result counts as absent.
		/// </summary>
		public void CreateBoekjaren()
		{
            IntCollection boekjaren = DLTable.SelectBoekjaren();
            IntCollection boekjarenInTable = DLTable.SelectBoekjarenInBoekjaarTabel();

            boekjaren.Sort();
            boekjarenInTable.Sort();
            
            foreach (int boekjaar in boekjaren)
            {
                if (boekjarenInTable.Find(boekjaar) < 0)
                    Administratie.Boekjaar.CreateBoekjaar(boekjaar);
            }
		}
		
		/// <summary>
		/// Lets the table move the rows from the old parent to the new one, then signals an Update
		/// action through PostUpdate.
		/// </summary>
		protected void MoveToParent(int oldParentId, int newParentID)
		{                                                              
			DLTable.MoveToParent(oldParentId, newParentID);
			
			PostUpdate(CommonTypes.Data.Action.Update);
		}

		internal override void PostSelect(MutatieCollection items)
		{
           // Every item in the collection gets the administration currency before the base
           // post-processing runs.
           items.SetValutas(this.Administratie.AdminValuta);
		
			base.PostSelect (items);
        }

		/// <summary>
		/// Resolves the linked objects that a row stores only as keys. RekNr and TgrNr become
		/// account cards through Rekeningschema, and a nonzero Boekjaar becomes BJ. The method also
		/// stamps the program date and sets the currency codes.
		/// </summary>
		internal override void PostSelect(CommonTypes.Entities.Mutatie item)
		{
			if(item.RekNr != null)
			{
				item.Rek = Administratie.Rekeningschema.Select(item.RekNr);
			}

			if(item.TgrNr != null)
			{
				item.Tgr = Administratie.Rekeningschema.Select(item.TgrNr);
			}

            if (item.Boekjaar != 0)
            {
                item.BJ = Administratie.Boekjaar.SelectJaar(item.Boekjaar);
            }

            item.ProgramDate = Administratie.BusinessLayer.GetProgramDateTime();

            if (item.Bedrag != null)
            {
                item.Bedrag.Code = Administratie.AdminValuta; // Force valuta to default (needed for selections of balanscheck)
            }

            if (item.Btw != null)
            {
                item.Btw.Code = Administratie.AdminValuta; // Force valuta to default (needed for selections of balanscheck)
            }
            
            //Als de originalValuta niet gevuld is, vul hem met de default waarde.
            if (item.OriginalValuta == null)
            {
                // Bedrag and Btw already carry the admin currency at this point. A row with no
                // original amounts therefore gets clones in that currency, which matches this
                // fallback for OriginalValuta.
                item.OriginalValuta = Administratie.AdminValuta;
            }

            //Na het selecteren van de betreffende mutatie wordt het ingesteld bedrag gekopieerd naar originalBedrag.
            if (item.OriginalBedrag != null)
                item.OriginalBedrag.Code = item.OriginalValuta;
            else if(item.Bedrag != null)
                item.OriginalBedrag = item.Bedrag.Clone();
            //Als in een oudere versie van het programma btw mutaties gemaakt werd met originalbtw=null, dan mag originalBedrag<>null!.
            if (item.OriginalBtw != null)
                item.OriginalBtw.Code = item.OriginalValuta;
            else if (item.Btw != null)
                item.OriginalBtw = item.Btw.Clone(); //Hier moet doorheen gekopieerd worden!.

            // The base step runs last, once all links and currencies are filled in.
            base.PostSelect(item);
        }

        /// <summary>
        /// Takes the VAT percentage from the Rek account first and from Tgr only when Rek does not
        /// qualify. An account qualifies when its BTWCode is non-null and nonzero and it has a
        /// BTWGroep. If neither qualifies, the result is 0. For example, a Rek with BTWCode 0 and a
        /// Tgr group at 21 gives 21.
        /// </summary>
        public decimal GetBTWPercentage(CommonTypes.Entities.Mutatie m)
        {
            decimal btw = 0;

            if (m.Rek != null
                && m.Rek.BTWCode != null
                && m.Rek.BTWCode.Value != 0
                && m.Rek.BTWGroep != null)
            {
                btw = (decimal)m.Rek.BTWGroep.Percentage;
            }
            else if (m.Tgr != null
                    && m.Tgr.BTWCode != null
                    && m.Tgr.BTWCode.Value != 0
                    && m.Tgr.BTWGroep != null)
            {
                btw = (decimal)m.Tgr.BTWGroep.Percentage;
            }

            return btw;
        }

		public override CommonTypes.Entities.Mutatie CreateEmptyItem()
		{
			CommonTypes.Entities.Mutatie item = base.CreateEmptyItem ();

			// New items get the current period, are not deleted, and start with zero amount and
			// zero VAT in the admin currency.
			item.Periode = Administratie.GetPeriode();
            item.Deleted = 0;
            item.Bedrag = new Money(Decimal.Zero, Administratie.AdminValuta);
            item.Btw = new Money(Decimal.Zero, Administratie.AdminValuta);
			
			return item;
		}

        /// <summary>
        /// Calls the base CreateEmptyItem directly, so the period, Deleted flag and zero amounts
        /// set by the override above are not applied. Only Boekjaar and BJ are filled here.
        /// </summary>
        public CommonTypes.Entities.Mutatie CreateEmptyItem(int boekjaar)
        {
            CommonTypes.Entities.Mutatie item = base.CreateEmptyItem();

            item.Boekjaar = boekjaar;

            item.BJ = Administratie.Boekjaar.SelectJaar(item.Boekjaar);

            return item;
        }

        /// <summary>
        /// Builds on the booking-year overload and then links the item to parentId.
        /// </summary>
        public CommonTypes.Entities.Mutatie CreateEmptyItem(int boekjaar, int parentId)
        {
            CommonTypes.Entities.Mutatie item = CreateEmptyItem(boekjaar);

            item.ParentID = parentId;

            return item;
        }

		/// <summary>
		/// Writes one field of mut from its string form, chosen by lower-case field name. Unknown
		/// names leave mut unchanged. Amount fields are parsed by Administratie.StringToMoney, with
		/// defaultValuta passed to it.
		/// </summary>
		public void FromDisplayString(CommonTypes.Entities.Mutatie mut, string entityName, string value, string defaultValuta)
		{
			switch(entityName)
			{
				case "reknr":
					// An empty or invalid code leaves both RekNr and Rek as they were. When the
					// code is accepted, the account card is looked up at once so Rek stays in step
					// with RekNr.
					if (value.Length > 0 && B36.IsValid(value))
					{
						mut.RekNr = new B36(value);
						mut.Rek = Administratie.Rekeningschema.Select (mut.RekNr);					
					}
					break;

				case "tgrnr":
					if (value.Length > 0 && B36.IsValid(value))
					{
						mut.TgrNr = new B36(value);
						mut.Tgr = Administratie.Rekeningschema.Select (mut.TgrNr);
					}
					break;

				case "boeknr":
					mut.BoekNr = Conversions.StringToInt(value);
					break;

				case "bedrag":
                    mut.Bedrag = Administratie.StringToMoney(value, defaultValuta);
					break;

				case "absbedrag":
			    	mut.AbsBedrag = Administratie.StringToMoney(value, defaultValuta);
					break;

				case "btw":
                    mut.Btw = Administratie.StringToMoney (value, defaultValuta);
					break;

				case "absbtw":
					mut.AbsBtw = Administratie.StringToMoney (value, defaultValuta);
					break;

				case "description":
					mut.Description = value;
					break;

				case "extra":
					mut.Extra = value;
					break;

				case "datum":
					DateTime? date = Conversions.StringToDate(value, Administratie.BusinessLayer.DataFormat.DateFormat);
				
					// An unparseable date, using the configured date format, becomes the program
					// date rather than staying empty.
					if(date != null)
						mut.Datum = new Date((DateTime)date);
					else
						mut.Datum = Administratie.BusinessLayer.GetProgramDate();

					break;
					
				case "afschriftnr":
                    mut.AfschriftNr = Conversions.StringToInt(value);
					break;

				case "originalbedrag":
					mut.OriginalBedrag = Administratie.StringToMoney (value, defaultValuta);
					break;
				
				case "originalvaluta":
					mut.OriginalValuta = value;
					break;
					
				case "boekjaar":
                    // An empty value keeps an existing positive year and otherwise falls back to
                    // the active booking year. For example, "" with Boekjaar 0 gives
                    // ActiefBoekjaar.Jaar, while "" with 2022 stays 2022.
                    if (value.Length == 0)
                    {
                        if (mut.Boekjaar <= 0)
                            mut.Boekjaar = this.Administratie.Boekjaar.ActiefBoekjaar.Jaar;                        
                    }
                    else
                    {
                        mut.Boekjaar = Conversions.StringToInt(value);
                    }
					break;

				case "periode":
                    mut.Periode = Conversions.StringToInt(value);
					break;

                case "status":
                    // An empty value maps to MutatieStatus.Anders; any other value is cast from
                    // its integer form.
                    if (value.Length == 0)
                    {
                        mut.Status = MutatieStatus.Anders;
                    }
                    else
                    {
                        mut.Status = (MutatieStatus)Conversions.StringToInt(value);
                    }
                    break;

                case "dc":
                    // Only the first character counts, case-insensitively. For example, "debet"
                    // gives 'D', "c" gives 'C', and "x" or "" gives a space.
                    mut.DC = ' ';
                    if (value.Length > 0)
                    {
                        mut.DC = value.ToUpper()[0] == 'D' ? 'D' : (value.ToUpper()[0] == 'C' ? 'C' : ' ');
                    }
                    break;

				default:
					break;
			}
		}

        /// <summary>
        /// Returns the string to show for a field when no value is entered. Cases that break
        /// instead of returning fall through to the generic lookup at the end. That lookup reads
        /// mut[entityName], formats a BaseEntity with the program's DataFormat, calls ToString on
        /// other objects, and returns "" for null.
        /// </summary>
        public string GetDefaultValue(CommonTypes.Entities.Mutatie mut, string entityName, int boekjaar, string defaultValuta, string btwMode)
		{
			string val = "";
			
			switch(entityName)
			{
				// Loads missing Rek and Tgr cards and proceeds only when both resolve. A non-empty
				// DefaultDesc on Rek wins and Tgr is not consulted. A DefaultDesc of "-" returns
				// nothing here and so falls through to the generic lookup. Without any
				// DefaultDesc, the text depends on Type: payments use the account name, invoices
				// use the open invoice text or the Tgr name, and invoice splits use the parent's
				// description.
				case "description":
					if(mut.Rek == null)
						mut.Rek = Administratie.Rekeningschema.Select(mut.RekNr);
					if(mut.Tgr == null)
						mut.Tgr = Administratie.Rekeningschema.Select(mut.TgrNr);

					if(mut.Rek != null && mut.Tgr != null)
					{
						if (mut.Rek != null && mut.Rek.DefaultDesc != null && mut.Rek.DefaultDesc.Length > 0)
						{
							if (mut.Rek.DefaultDesc != "-")
								return mut.Rek.DefaultDesc;
						}
						else if (mut.Tgr != null && mut.Tgr.DefaultDesc != null && mut.Tgr.DefaultDesc.Length > 0)
						{
							if (mut.Tgr.DefaultDesc != "-")
								return mut.Tgr.DefaultDesc;
						}
						else
						{
							if(mut.Type == MutatieType.Betaling)
								return mut.Rek.Description;

							if(mut.Type == MutatieType.Factuur)
							{
								string str = GetOpenstaandFactuurTekst (mut.Tgr.Code, mut.BoekNr, mut.Boekjaar);
								if(str != null) return str;

								return mut.Tgr.Description;
							}

							if(mut.Type == MutatieType.FactuurSplitsing)
							{
								if(mut.Parent != null)
									return (mut.Parent as CommonTypes.Entities.Mutatie).Description;
								
								// With no loaded Parent, the first match found by
								// GetSplitsingParent for Rek, BoekNr and Boekjaar supplies the
								// description. If there is none, the generic lookup is used.
								MutatieCollection col = GetSplitsingParent (mut.Rek, mut.BoekNr, mut.Boekjaar);
								if(col.Count > 0)
									return col[0].Description;
							}
						}
					}
					break;

				case "dc":
				    // A creditor account forces "C" and a debtor account forces "D"; otherwise the
				    // stored DC character is returned.
				    if (mut.Rek != null)
				    {
				        if (mut.Rek.Type == RekeningkaartType.Crediteur)
				            return "C";
				        
				        if (mut.Rek.Type == RekeningkaartType.Debiteur)
				            return "D";
				    }

				    return mut.DC.ToString();

				case "boekjaar":
					return boekjaar.ToString(CultureInfo.InvariantCulture);
				
				case "absbedrag":
					// For invoices the amount is the outstanding balance. For other types, btwMode
					// "e" shows the amount minus VAT, so 121 with VAT 21 shows 100. The currency
					// is printed only when it differs from defaultValuta. A null AbsBedrag yields
					// zero in defaultValuta through plain ToString.
					if(mut.Type == MutatieType.Factuur)
					{
						Money bedrag = GetTeBetalenBedrag (mut);
						return bedrag.ToString(Administratie.BusinessLayer.DataFormat, bedrag.Code != defaultValuta); // include currency if different from default
					}
					else
					{
                        if (mut.AbsBedrag != null)
                        {
                            if (btwMode == "e")
                                return (mut.AbsBedrag - mut.AbsBtw).ToString(Administratie.BusinessLayer.DataFormat, mut.AbsBedrag.Code != defaultValuta);
                            else
                                return mut.AbsBedrag.ToString(Administratie.BusinessLayer.DataFormat, mut.AbsBedrag.Code != defaultValuta); // include currency if different from default
                        }
                        else
                        {
                            return new Money(Decimal.Zero, defaultValuta).ToString();
                        }
					}

                case "absbtw":
                    // AbsBtw is dereferenced without a null check, so a null AbsBtw throws here.
                    return mut.AbsBtw.ToString(Administratie.BusinessLayer.DataFormat, mut.AbsBtw.Code != defaultValuta); // include currency if different from default

				case "reknr":
					// When Tgr is a debtor or creditor its code is shown. A Tgr of any other type
					// breaks to the generic lookup. Without a Tgr, RekNr is shown, or "" when it
					// is null.
					if(mut.Tgr != null)
					{
						if(mut.Tgr.Type == RekeningkaartType.Debiteur)
							return mut.Tgr.Code.ToString();
						else if(mut.Tgr.Type == RekeningkaartType.Crediteur)
							return mut.Tgr.Code.ToString();
					}
					else if(mut.RekNr != null)
						return mut.RekNr.ToString();
					else 
						return "";
					break;
		
				case "datum":
					// A missing date shows the program date, formatted the same way as a stored
					// one.
					if(mut.Datum == null)
						return Administratie.BusinessLayer.GetProgramDate().ToString(Administratie.BusinessLayer.DataFormat);
					else
						return mut.Datum.ToString(Administratie.BusinessLayer.DataFormat);
			}

			object obj = mut[entityName];

			if(obj is BaseEntity)
				return (obj as BaseEntity).ToString(Administratie.BusinessLayer.DataFormat);
			else if(obj != null)
				return obj.ToString ();
				
			return val;
		}

        /// <summary>
        /// Returns the open balance of the invoice identified by BoekNr and Boekjaar, signed for
        /// this mutation's side. Tgr must be non-null because its Type is read first. With a debtor
        /// or creditor Tgr, the balance is taken on the Tgr code and negated for DC 'C'. Otherwise
        /// it is taken on the Rek code and negated for DC 'D'. For example, a balance of 100 with
        /// DC 'C' against a debtor gives -100.
        /// </summary>
        public Money GetTeBetalenBedrag(CommonTypes.Entities.Mutatie mut)
        {
            Money bedrag;

            // Find openstaande amount

            if (mut.Tgr.Type == RekeningkaartType.Debiteur ||
                mut.Tgr.Type == RekeningkaartType.Crediteur)
            {
                bedrag = GetOpenstaandFactuurBedrag(mut.Tgr.Code, mut.BoekNr, mut.Boekjaar);

                //Saldo is altijd positief, maar extra factuurmutatie,
                //  wilt juist de_betreffende factuurmutatie hebben en
                //  door die negatief te maken. Dus * - 1
                if (mut.DC.ToString().ToUpper(CultureInfo.InvariantCulture) == "C")
                {
                    bedrag.Value = bedrag.Value * -1;
                }
            }
            else
            {
                bedrag = GetOpenstaandFactuurBedrag(mut.Rek.Code, mut.BoekNr, mut.Boekjaar);

                if (mut.DC.ToString().ToUpper(CultureInfo.InvariantCulture) == "D")
                {
                    bedrag.Value = bedrag.Value * -1;
                }
            }
            
            return bedrag;
        }
		
        /// <summary>
        /// Get the description of the first open invoice mutation of the debtor or creditor based on boekNr, boekjaar.
        /// </summary>
        /// <param name="debCred">Debcred code (debtor or creditor code)</param>
        /// <param name="boekNr">Explicit boekNr</param>
        /// <param name="boekJaar">Explicit boekJaar</param>
        /// <returns>The description, or null if no mutation was found.</returns>
        public string GetOpenstaandFactuurTekst(B36 debCred, int boekNr, int boekJaar)
        {
            // The admin currency is the output currency and there is no amount filter; only the
            // first row's description is used.
            MutatieCollection cols = GetOpenstaandFactuurMutaties(debCred, boekNr, boekJaar, this.Administratie.AdminValuta, null);
                            
            return cols.Count > 0 ? cols[0].Description : null;
        }

        /// <summary>
        /// Get the openstaande amount of the debtor or creditor amount based on boekNr, boekjaar.
        /// </summary>
        /// <param name="debCred">Debcred code (debtor or creditor code)</param>
        /// <param name="boekNr">Explicit boekNr</param>
        /// <param name="boekJaar">Explicit boekJaar</param>
        /// <returns>The openstaande amount.</returns>
        public Money GetOpenstaandFactuurBedrag(B36 debCred, int boekNr, int boekJaar)
        {
            // The combined Saldo of all matching mutations is returned, in the admin currency.
            return GetOpenstaandFactuurMutaties(debCred, boekNr, boekJaar, this.Administratie.AdminValuta, null).Saldo;
        }

        /// <summary>
        /// Builds (Rek = debCred and Type = 1) OR (TgrNr = debCred and Type = 2). This group is
        /// combined with equal BoekNr, equal Boekjaar and Deleted = 0, and the selection runs
        /// through Rekeningschema for debCred.
        /// </summary>
        private MutatieCollection GetOpenstaandFactuurMutaties(B36 debCred, int boekNr, int boekJaar, string outputValuta, MelriNor.Xml.Node bedragFilter)
        {
            ClauseCollection q = new ClauseCollection();
            ClauseCollection factuurStatus = new ClauseCollection(); 
            ClauseCollection deb = new ClauseCollection(); 
            ClauseCollection cred = new ClauseCollection(); 
            
            factuurStatus.ClauseType = ClauseCombinationType.Or;

            deb.InnerClause.Add(new Clause(ClauseEntity.Rek, debCred.Value, ClauseMatchType.Equals));
            deb.InnerClause.Add(new Clause(ClauseEntity.Type, 1, ClauseMatchType.Equals));

            factuurStatus.InnerClauses.Add(deb);

            cred.InnerClause.Add(new Clause(ClauseEntity.TgrNr, debCred.Value, ClauseMatchType.Equals));
            cred.InnerClause.Add(new Clause(ClauseEntity.Type, 2, ClauseMatchType.Equals));

            factuurStatus.InnerClauses.Add(cred);

            q.InnerClauses.Add(factuurStatus);
            q.InnerClause.Add(new Clause(ClauseEntity.BoekNr, boekNr, ClauseMatchType.Equals));
            q.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekJaar, ClauseMatchType.Equals));
            q.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

            return Administratie.Rekeningschema.SelectMutaties(debCred, q, true, null, outputValuta, bedragFilter);
        }

        public Money GetOpenstaandSplitsingBedrag(int parentId)
        {
            // An unknown parentId yields a zero Money with no currency given, rather than null.
            CommonTypes.Entities.Mutatie parent = Select(parentId, false);

            if (parent == null)
                return new Money(Decimal.Zero);

            MutatieCollection col = new MutatieCollection();

            // parentId==parentId
            ClauseCollection e = new ClauseCollection();
            ClauseCollection f = new ClauseCollection();
            
            f.ClauseType = ClauseCombinationType.Or;

            // The Or group holds a single clause, so it acts as that clause alone. This first
            // query collects the non-deleted children of the parent, selected through the parent's
            // Tgr code.
            f.InnerClause.Add(new Clause(ClauseEntity.ParentID, parent.ID, ClauseMatchType.Equals));
            e.InnerClauses.Add(f);
            e.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            
            MutatieCollection cols = Administratie.Rekeningschema.SelectMutaties(parent.Tgr.Code, e, true, null, Administratie.AdminValuta, null);
            
            col.Add(cols);

            // reknr==parentId

            e = new ClauseCollection();
            f = new ClauseCollection();
            
            f.ClauseType = ClauseCombinationType.Or;

            // The second query adds the parent row itself, matched on its ID.
            f.InnerClause.Add(new Clause(ClauseEntity.ID, parent.ID, ClauseMatchType.Equals));
            e.InnerClauses.Add(f);
            e.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            
            cols = Administratie.Rekeningschema.SelectMutaties(parent.Tgr.Code, e, true, null, Administratie.AdminValuta, null);
            
            col.Add(cols);

            // Returns the negated combined Saldo of the children and the parent, so a combined
            // saldo of 250 gives -250.
            return -col.Saldo;
        }
        
        /// <summary>
        /// Delegates to the table to decide whether any mutation refers to the account code.
        /// </summary>
        public bool RekeningkaartInUse(B36 code)
        {
            return DLTable.RekeningkaartInUse(code);
        }
    }
}

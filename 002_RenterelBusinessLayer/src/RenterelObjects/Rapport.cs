/*
 * Manages report definitions and turns them into report trees of accounts and mutations. Stored
 * reports are read through the table layer and cached, while a fixed set of built-in report codes
 * is assembled in memory from the chart of accounts by LoadRapport. Generating a report happens in
 * two steps: GenerateRapport fills the shared, sorted set of account codes, then _GenerateRapport
 * builds the tree recursively from linked items (type 0 is another report, type 1 an account) and
 * applies per-code post-processing. The public range overload finishes by attaching
 * debtor/creditor details. Inserts, updates and deletes keep the ID-sorted cache and the link
 * caches in step through PostUpdate and ClearCache.
 */
namespace Renterel.BusinessLayer.RenterelObjects
{
	using System;
	using System.Data;
	using System.Collections.Generic;
	using Renterel.DataLayer.Tables;
	using CT = CommonTypes.Entities;
	using AC = CommonTypes.Clauses;
	using BL2 = MelriNor.Data;
	
	
	
	/// <summary>
	/// Report business object. A link of type 0 points to another report code and a link of type 1
	/// to an account code, which is how Import and _GenerateRapport read them.
	/// </summary>
	public class Rapport : RapportBase
	{
		// ################ PRIVATE FIELDS ####################
		
		private CT.B36Collection rekeningkaarten = new CT.B36Collection();

		// ################ PROTECTED FIELDS ####################
		
		protected Dictionary<CT.B36, BL2.IntCollection> LinkCacheType0 = new Dictionary<CT.B36, BL2.IntCollection>();
		/// <summary>
		/// Same memo for type 1 links, keyed by account code.
		/// </summary>
		protected Dictionary<CT.B36, BL2.IntCollection> LinkCacheType1 = new Dictionary<CT.B36, BL2.IntCollection>();
		
		// ################ PUBLIC FIELDS ####################
		
		public CT.RapportCollection Cache = new CT.RapportCollection();
		
		#region ############# CONSTRUCTOR(S) AND InitDLTable() ################
		
		public Rapport(Administratie blRoot, RapportTable table)
			: base(blRoot, table)
		{
		}
		
		#endregion
		
		#region ############# INITIALIZATION ################
		
		/// <summary>
		/// Base initialisation runs first. The built-in report records are then added, except in
		/// import/export mode, where ImportExport replaces the table anyway.
		/// </summary>
		public override void Init()
		{
			// Init from base
			base.Init();

			if (!Administratie.ImportExport)
			{
				// Load in defaults (when missing)
				CreateSystemRecords();
			}		
		}
		
		#endregion

		#region ############# CanImport ################
		
		/// <summary>
		/// Import is possible only when at least one user report exists: SystemRecordsOnly must be
		/// false and a non-deleted record with a positive ID must exist.
		/// </summary>
		public override bool CanImport()
		{
			if (SystemRecordsOnly())	return false;

			// This query does not exclude system records; the SystemRecordsOnly check above
			// already covers that case.
			AC.Query q = new AC.Query();
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.ID, 0, AC.ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));
			CT.HierarchicalBaseEntityCollection result = SelectID(q, 1);
			
			if (result.Count > 0)	return true;
			
			return false;
		}
		
		/// <summary>
		/// Looks for a non-deleted record whose System flag is 0. Exactly one hit means a user
		/// report exists and the result is false; any other count, such as zero, yields true.
		/// </summary>
		public override bool SystemRecordsOnly()
		{
			AC.Query q = new AC.Query();
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.System, 0, AC.ClauseMatchType.Equals));
			CT.HierarchicalBaseEntityCollection result = SelectID(q, 1);
			
			if (result.Count == 1) return false;
			
			return true;
		}
		
		#endregion
		
		#region ############# PostSelect AND PostUpdate ################

		/// <summary>
		/// Linked items are loaded from the link table before the base post-processing runs, so the
		/// base step already sees the links.
		/// </summary>
		internal override void PostSelect(CT.Rapport item)
		{
			// First get all linkedItems
			item.LinkedItems = ((RapportTable) this.DLTable).SelectLinkedItems(item.ID);
						
			base.PostSelect (item);
		}
		
		/// <summary>
		/// Removes link rows through the table layer; it is called on delete and from DeleteTable.
		/// </summary>
		internal void Cleanup()
		{
			((RapportTable) this.DLTable).CleanupLinkTable();
		}
		
		/// <summary>
		/// An insert only adds the item to the ID cache. An update or delete drops every cache,
		/// since codes and links cached under other keys may now be stale; a delete also cleans the
		/// link table first. A null item skips the cache work, but the base method still runs.
		/// </summary>
		internal override void PostUpdate(CT.Rapport item, CommonTypes.Data.Action action)
		{
			if (item != null)
			{
				switch (action)
				{
					case CommonTypes.Data.Action.Insert:
						this.AddToCache(item);
						break;
					case CommonTypes.Data.Action.Update:
						this.ClearCache();
						break;
					case CommonTypes.Data.Action.Delete:
						Cleanup();
						ClearCache();
						break;
				}
			}

			base.PostUpdate(item, action);
		}

		#endregion
		
		#region ############# SELECT(S) ################
		
		/// <summary>
		/// Returns the non-deleted report with this code, or null. The cache is scanned first; on a
		/// miss the database is queried and the hits are cached, so the next call for the same code
		/// is served from memory.
		/// </summary>
		public CT.Rapport Select(CT.B36 code)
		{
			CT.Rapport Result = FindCode(code, this.Cache);

			if (Result != null)	return Result;
			
			AC.Query q = new AC.Query();
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Code, code.Value, AC.ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));

			CT.RapportCollection items = this.Select(q, 1);

            if (items.Count == 0)
            {
                return null;
            }
            else
            {
                this.AddToCache(items);

                return items[0];
            }
		}
		
		/// <summary>
		/// Generates every non-deleted stored report whose code lies in min..max, in code order;
		/// when both bounds are equal a single equality test is used. A cancel request before
		/// generation returns an empty collection. A cancel during the loop returns the reports
		/// finished so far, without debtor/creditor details, because LoadDebCredDetails runs only
		/// after a full run.
		/// </summary>
		public CT.RapportCollection GenerateRapport(CT.B36 min, CT.B36 max, string mutatieFilter, List<AC.OrderBy> orderBys, string outputValuta)
		{
			CT.RapportCollection rapporten = new CT.RapportCollection();
			CT.RapportCollection result = new CT.RapportCollection();

			AC.Query q = new AC.Query();
			
			if (min == max)
			{
				q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Code, min.Value, AC.ClauseMatchType.Equals));
			}
			else
			{
				q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Code, min.Value, AC.ClauseMatchType.GreaterThanOrEqual));
				q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Code, max.Value, AC.ClauseMatchType.LessThanOrEqual));
			}
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));
			q.OrderBy.Add(new AC.OrderBy(AC.ClauseEntity.Code));
			rapporten = this._Select(q);
			
			if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
			{
				return new CT.RapportCollection();
			}
			
			foreach (CT.Rapport rap in rapporten)
			{
				result.Add(this.GenerateRapport(rap.Code, mutatieFilter, orderBys, outputValuta));
				
				if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				{
					return result;
				}
			}

			LoadDebCredDetails(result);
			
			return result;
		}

		/// <summary>
		/// All records are read once and each built-in code is inserted only when missing, so
		/// repeated Init calls create no duplicates. These records carry only code, description and
		/// the System flag; their content is built by LoadRapport.
		/// </summary>
		public void CreateSystemRecords()
		{
			CT.RapportCollection rc = ((RapportTable) this.DLTable).SelectAll();

			this.CreateSystemRecord(new CT.B36("1"), "Saldilijst", rc);
			this.CreateSystemRecord(new CT.B36("2"), "Debiteuren", rc);
			this.CreateSystemRecord(new CT.B36("3"), "Crediteuren", rc);
			this.CreateSystemRecord(new CT.B36("4"), "Balans", rc);
			this.CreateSystemRecord(new CT.B36("5"), "Verlies & Winst", rc);
			this.CreateSystemRecord(new CT.B36("7"), "Inkoop", rc);
			this.CreateSystemRecord(new CT.B36("8"), "Verkoop", rc);
			this.CreateSystemRecord(new CT.B36("9"), "BTW", rc);
			this.CreateSystemRecord(new CT.B36("99"), "BTW aangifte", rc);
			this.CreateSystemRecord(new CT.B36("28"), "Omzet per debiteur/groep", rc);
			this.CreateSystemRecord(new CT.B36("29"), "Ouderdomsanalyse debiteuren", rc);
			this.CreateSystemRecord(new CT.B36("37"), "Omzet per crediteur/groep", rc);
			this.CreateSystemRecord(new CT.B36("39"), "Ouderdomsanalyse crediteuren", rc);
		}
		
		/// <summary>
		/// existing is the snapshot taken by CreateSystemRecords, so a code inserted earlier in the
		/// same run does not appear in it.
		/// </summary>
		private void CreateSystemRecord(CT.B36 code, string description, CT.RapportCollection existing)
		{
			if (existing.FindCode(code.ToString()) == null)
			{
				CT.Rapport rapport = this.CreateEmptyItem();
				rapport.Code = code;
				rapport.Description = description;
				rapport.System = true;
				this._Insert(rapport, false);
			}
		}

		/// <summary>
		/// Builds the built-in reports in memory from the current chart of accounts rather than
		/// from stored links, so they follow account changes. Any other code falls through to
		/// Select and may yield null. Type 1 links name accounts; type 0 links name other reports
		/// or, for codes 28 and 37, the debtor/creditor accounts that
		/// GenerateOmzetPerDebiteurEnGroep expands.
		/// </summary>
		public CT.Rapport LoadRapport(CT.B36 code)
		{
			CT.Rapport r = new CT.Rapport();
			r.Code = code;

			switch (code.ToString())
			{
				case "1":
					r.Description = "Saldilijst";
					r.System = true;
					r.LinkedItems.Clear();
					// Only top-level accounts (ParentID 0) are linked, except code "0".
					// ProcessHierarchy is passed on to SelectRekeningkaartAndMutaties and also
					// makes _GenerateRapport skip the has-mutations check.
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.Rekeningschema)
					{
						if (rk.ParentID == 0 && rk.Code.ToString() != "0")
						{
							r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
						}
					}
					r.ProcessHierarchy = true;
					break;

				case "2":
					r.Description = "Debiteuren";
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Debiteur))
					{
						r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
					}
					r.ProcessHierarchy = false;
					break;

				case "28":
					r.Description = "Omzet per debiteur/groep";
					r.System = true;
					r.UseChildrenInsteadOfLinkedItems = true;
					r.ProcessHierarchy = false;
					// Only leaf debtor accounts (index entries without children) are linked, as
					// type 0, and UseChildrenInsteadOfLinkedItems is set. _GenerateRapport sends
					// code 28 to GenerateOmzetPerDebiteurEnGroep, which reads each link code as an
					// account code.
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Debiteur))
					{
						CT.Index i = this.Administratie.Rekeningschema.RekeningschemaIndex.Find(rk.ID);
						if (i != null && i.Children.Count == 0) //alle onderste bladeren
						{
							r.LinkedItems.Add(new CT.RapportLink(0, rk.Code));
						}
					}
					break;
				
				case "29":
					r.Description = "Ouderdomsanalyse debiteuren";
					r.System = true;
					// Uses the same debtor list as code 2, plus a status filter and a
					// NietTotaliseren value. The aging buckets are filled after generation in
					// _GenerateRapport.
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Debiteur))
					{
						r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
					}
					r.ProcessHierarchy = false;
					r.Filters = "<filters><status>OD</status></filters>";
					r.NietTotaliseren = 2;
					break;

				case "3":
					r.Description = "Crediteuren";
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Crediteur))
					{
						r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
					}
					r.ProcessHierarchy = false;
					break;

				case "37":
					r.Description = "Omzet per crediteur/groep";
					r.System = true;
					r.UseChildrenInsteadOfLinkedItems = true;
					r.ProcessHierarchy = false;
					// Creditor counterpart of code 28, built from the leaf creditor accounts.
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Crediteur))
					{
						CT.Index i = this.Administratie.Rekeningschema.RekeningschemaIndex.Find(rk.ID);
						if (i != null && i.Children.Count == 0) //alle onderste bladeren
						{
							r.LinkedItems.Add(new CT.RapportLink(0, rk.Code));
						}
					}
					break;				
				
				case "39":
					r.Description = "Ouderdomsanalyse crediteuren";
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Crediteur))
					{
						r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
					}
					r.ProcessHierarchy = false;
					r.Filters = "<filters><status>OD</status></filters>";
					r.NietTotaliseren = 2;
					break;

				case "4":
					r.Description = "Balans";
					r.System = true;
					r.LinkedItems.Clear();
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.Rekeningschema)
					{
						// Links top-level accounts on the Balans side only; code 5 below picks the
						// VerliesWinst side the same way.
						if (rk.BalansVW == CommonTypes.BalansVW.Balans && rk.ParentID == 0)
						{
							r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
						}
					}
					r.ProcessHierarchy = true;
					break;

				case "5":
					r.Description = "Verlies & Winst";
					r.System = true;
					r.LinkedItems.Clear();
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.Rekeningschema)
					{
						if (rk.BalansVW == CommonTypes.BalansVW.VerliesWinst && rk.ParentID == 0)
						{
							r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
						}
					}
					r.ProcessHierarchy = true;
					break;
				
				case "7":
					r.Description = "Inkoop";
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Inkoop))
					{
						r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
					}
					r.ProcessHierarchy = false;
					break;

				case "8":
					r.Description = "Verkoop";
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Verkoop))
					{
						r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
					}
					r.ProcessHierarchy = false;
					break;
				
				case "9":
					r.Description = "BTW";
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.BTW))
					{
						r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
					}
					r.ProcessHierarchy = false;
					break;

				case "99":
					r.Description = "BTW Aangifte";
					r.System = true;
					// The VAT return is a container of five sub-reports. Each is built by its own
					// case below and generated recursively as a type 0 link.
					r.LinkedItems.Add(new CT.RapportLink(0, new CT.B36("990")));												// > 990
					r.LinkedItems.Add(new CT.RapportLink(0, new CT.B36("991")));												// > 991
					r.LinkedItems.Add(new CT.RapportLink(0, new CT.B36("992")));												// > 992
					r.LinkedItems.Add(new CT.RapportLink(0, new CT.B36("993")));												// > 993
					r.LinkedItems.Add(new CT.RapportLink(0, new CT.B36("994")));												// > 994
					r.NietTotaliseren = 1;
					break;

				case "990":	//btw per code komt in een child lager in de boom
					r.Description = "BTW";
					r.System = true;
					// BTW accounts are linked only when they have a non-zero BTWCode.
					// _GenerateRapport later strips opening balances and foreign-trade mutations
					// from this report.
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.BTW))
					{
						if (rk.BTWCode != null && rk.BTWCode.Value != 0)	// tonen we niet
						{
							r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
						}
					}
					r.Filters = "<filters><saldonul override=\"true\">false</saldonul><rektype>!9</rektype></filters>";
					break;

				case "991":      //buitenland (EU)
					r.System = true;
					// Links debtor accounts with the BinnenEU subtype; 992 takes BuitenEU debtors,
					// and 993/994 do the same for creditors. After generation their amounts move
					// to the BTW columns.
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Debiteur))
					{
						if (rk.SubType == CommonTypes.RekeningkaartSubtype.BinnenEU)
						{
							r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
						}
					}
					r.Description = "Omzet buitenland (EU)";
					r.Filters = "<filters><type>F</type><saldonul override=\"true\">true</saldonul></filters>";
					break;

				case "992":      //buitenland (Non-EU)
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Debiteur))
					{
						if (rk.SubType == CommonTypes.RekeningkaartSubtype.BuitenEU)
						{
							r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
						}
					}
					r.Description = "Omzet buitenland (non-EU)";
					r.Filters = "<filters><type>F</type><saldonul override=\"true\">true</saldonul></filters>";
					break;

				case "993":      //inkoop buitenland (EU)
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Crediteur))
					{
						if (rk.SubType == CommonTypes.RekeningkaartSubtype.BinnenEU)
						{
							r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
						}
					}
					r.Description = "Inkoop buitenland (EU)";
					r.Filters = "<filters><type>F</type><saldonul override=\"true\">true</saldonul></filters>";
					break;

				case "994":      //inkoop buitenland (Non-EU)
					r.System = true;
					foreach (CT.Rekeningkaart rk in this.Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.Crediteur))
					{
						if (rk.SubType == CommonTypes.RekeningkaartSubtype.BuitenEU)
						{
							r.LinkedItems.Add(new CT.RapportLink(1, rk.Code));
						}
					}
					r.Description = "Inkoop buitenland (non-EU)";
					r.Filters = "<filters><type>F</type><saldonul override=\"true\">true</saldonul></filters>";
					break;

				default:		//user rapport
					// A user report: the stored definition, with links loaded via PostSelect. It
					// is null when no non-deleted record has the code.
					r = this.Select(code);
					break;
			};
			
			return r;
		}

		/// <summary>
		/// Prepares the shared rekeningkaarten set, then builds the report. With saldonul set in
		/// mutatieFilter, only accounts that occur as RekNr or TgrNr in a matching non-deleted
		/// mutation are kept; otherwise every account is kept.
		/// </summary>
		internal CT.Rapport GenerateRapport(CT.B36 code, string mutatieFilter, List<AC.OrderBy> orderBys, string outputValuta)
		{
			// Check saldo 0
			
			bool nul = new MelriNor.Xml.Document(mutatieFilter).Root.GetBool("saldonul");
			// A new set is created per call, so codes from an earlier generation never carry into
			// this one.
			rekeningkaarten = new CT.B36Collection();
			
			if (nul)
			{
				// Collect rekeningkaarten with mutaties
				
				AC.ClauseCollection cc = Administratie.Mutatie.FiltersToCC(mutatieFilter, outputValuta);

				AC.Query q = new AC.Query();
				q.Clauses.InnerClauses.Add(cc);
				q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));
				
				foreach (CT.Mutatie m in this.Administratie.Mutatie._Select(q, 99999))
				{
					if (!rekeningkaarten.Contains(m.RekNr))
					{
						rekeningkaarten.Add(m.RekNr);
					}
					
					if (!rekeningkaarten.Contains(m.TgrNr))
					{
						rekeningkaarten.Add(m.TgrNr);
					}
				}

				// All BTW accounts are added even without matching mutations, so they always pass
				// the BinaryFind check in _GenerateRapport.
				foreach (CT.Rekeningkaart rk in Administratie.Rekeningschema.GetAllType(CommonTypes.RekeningkaartType.BTW))
				{
					rekeningkaarten.Add(rk.Code);
				}
			}
			else
			{
				// Generate all...
				
				foreach (CT.Rekeningkaart rk in Administratie.Rekeningschema.LoadAll())
				{
					rekeningkaarten.Add(rk.Code);
				}
			}
			
			// Sorted because _GenerateRapport looks codes up with BinaryFind.
			rekeningkaarten.Sort();

			return _GenerateRapport(code, mutatieFilter, orderBys, outputValuta);
		}

		/// <summary>
		/// Builds one report tree and is called recursively for type 0 links, with the parent's
		/// filters merged into mutatieFilter. It returns null when LoadRapport finds no report.
		/// </summary>
		private CT.Rapport _GenerateRapport(CT.B36 code, string mutatieFilter, List<AC.OrderBy> orderBys, string outputValuta)
		{
			CT.Rapport r = LoadRapport(code);
			
			if (r != null)
			{
				// A deep copy with fresh Children, so the totals and children added here never
				// alter the definition LoadRapport returned, which for user reports may be the
				// cached object.
				r = r.CloneDeep();
				r.Children = new CT.HierarchicalBaseEntityCollection();
				
				// Codes 28 and 37 both go through the same routine, which chooses sales or
				// purchase accounts by the report code.
				if (r.Code.ToString() == "28")
				{
					GenerateOmzetPerDebiteurEnGroep(r, mutatieFilter, orderBys, outputValuta);
				}
				else if (r.Code.ToString() == "37")
				{
					GenerateOmzetPerDebiteurEnGroep(r, mutatieFilter, orderBys, outputValuta);
				}
				else if (r.LinkedItems != null)
				{
					// Totals start at zero and collect each child's saldo by sign: a positive
					// saldo adds to Credit, otherwise its negation adds to Debet. With child saldi
					// of 200 and -150, the report ends with Credit 200 and Debet 150.
					r.Credit = new CT.Money(0);
					r.Debet = new CT.Money(0);
					
					// The returned ID lets the per-link updates below replace the same progress
					// line.
					int progressId = this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Rapport " + r.Code.ToString());
					int count = 0;

					foreach (CT.RapportLink link in r.LinkedItems)
					{
						// On cancel the loop stops, and the partial report, with its totals so
						// far, still goes through the post-processing below.
						if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
						{
							break;
						}
					
						count++;						
						this.Administratie.BusinessLayer.SetProgressFeedbackAction(progressId, "Rapport " + r.Code.ToString() + " (" + count.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + r.LinkedItems.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
							
						if (link.Type == 0)
						{
							//Hele rapport
							//---------------------------------
							CT.Rapport childReport = this._GenerateRapport(link.Code, Administratie.Mutatie.CombineFilters(mutatieFilter, r.Filters), orderBys, outputValuta);
							
							if (childReport != null)
							{
								childReport.Container = r;
								
								// A sub-report that produced no children is neither added nor
								// counted in the totals.
								if (childReport.Children.Count > 0)
								{
									if (childReport.Saldo > 0)
									{
										r.Credit += childReport.Saldo;
									}
									else
									{
										r.Debet -= childReport.Saldo;
									}
									
									r.Children.Add(childReport);
								}
							}
						}
						else if (link.Type == 1)
						{
							// Without ProcessHierarchy, an account is loaded only if it is in the
							// sorted rekeningkaarten set, which under saldonul means it had a
							// matching mutation.
							if (r.ProcessHierarchy || rekeningkaarten.BinaryFind(link.Code) != null)
							{
								string filters = Administratie.Mutatie.CombineFilters(mutatieFilter, r.Filters);
								CT.Rekeningkaart rk = Administratie.Rekeningschema.SelectRekeningkaartAndMutaties(link.Code, filters, r.ProcessHierarchy, orderBys, outputValuta);
								
								if (rk != null)
								{
									rk.Container = r;

									if (rk.Saldo > 0)
									{
										r.Credit += rk.Saldo;
									}
									else
									{
										r.Debet -= rk.Saldo;
									}
									
									// With saldonul false in the combined filters, every loaded
									// account is shown; with it true, only accounts with a
									// non-zero saldo are shown. A zero saldo contributes nothing
									// to the totals above either way.
									if (!new MelriNor.Xml.Document(filters).GetBool("filters/saldonul"))
									{
										r.Children.Add(rk);
									}
									else
									{
										if (rk.Saldo != 0)
										{
											r.Children.Add(rk);
										}
									}
								}
							}
						}
					}
				}
				
				// Code-specific post-processing runs once all links are done, on the finished
				// children.
				switch (r.Code.ToString())
				{
					case "29":
					case "39":
						//Calc all saldo
						foreach (CT.Rekeningkaart rk in r.Children)
						{
							// Each invoice mutation's open FactuurSaldo counts into Saldo0 and
							// into every bucket whose age threshold it meets, with age measured
							// from the program date rather than the system clock. An invoice of
							// 100 that is 75 days old adds 100 to Saldo0, Saldo30 and Saldo60 but
							// not to Saldo90. Creditor aging (code 39) subtracts instead of
							// adding.
							foreach (CT.Mutatie m in rk.Mutaties)
							{
								if (m.Type == CommonTypes.MutatieType.Factuur)
								{
									TimeSpan ts = Administratie.BusinessLayer.GetProgramDate().Value - m.Datum.Value;
									
									if (r.Code.ToString() == "29")
									{
										if(ts.TotalDays >= 90)
											rk.Saldo90 += m.FactuurSaldo;
										if(ts.TotalDays >= 60)
											rk.Saldo60 += m.FactuurSaldo;
										if(ts.TotalDays >= 30)
											rk.Saldo30 += m.FactuurSaldo;
										
										rk.Saldo0 += m.FactuurSaldo;
									}
									
									if (r.Code.ToString() == "39")
									{
										if(ts.TotalDays >= 90)
											rk.Saldo90 -= m.FactuurSaldo;
										if(ts.TotalDays >= 60)
											rk.Saldo60 -= m.FactuurSaldo;
										if(ts.TotalDays >= 30)
											rk.Saldo30 -= m.FactuurSaldo;
										
										rk.Saldo0 -= m.FactuurSaldo;
									}
								}
							}
							
							// Each account's buckets roll up into the report's buckets.
							r.Saldo0 += rk.Saldo0;
							r.Saldo30 += rk.Saldo30;
							r.Saldo60 += rk.Saldo60;
							r.Saldo90 += rk.Saldo90;
						}
						break;

					case "990":
						// Children are walked backwards so that RemoveAt(j) does not shift entries
						// still to be visited. The inner loop walks forwards and steps i back
						// after each removal for the same reason.
						for (int j = r.Children.Count - 1; j >= 0; j--)
						{
							CT.Rekeningkaart rk = r.Children[j] as CT.Rekeningkaart;
							
							if (rk != null)
							{
								for (int i = 0; i < rk.Mutaties.Count; i++)
								{
									// Opening-balance mutations are always dropped from the VAT
									// breakdown.
									if (rk.Mutaties[i].Openingsbalans)
									{
										rk.Mutaties.RemoveAt(i);
										i--;
									}
									else if (rk.Mutaties[i].Type == CommonTypes.MutatieType.Factuur
										|| rk.Mutaties[i].Type == CommonTypes.MutatieType.FactuurSplitsing
										|| rk.Mutaties[i].Type == CommonTypes.MutatieType.Anders)
									{	
										// An invoice, invoice split or other mutation is dropped
										// when it touches a debtor or creditor with the BinnenEU
										// or BuitenEU subtype, since reports 991 to 994 cover
										// those. Tgr is examined only when Rek is not a debtor or
										// creditor, and the parent of a split only when neither
										// side is.
										bool overdrachtBuitenland = false;

										if (rk.Mutaties[i].Rek.Type == CommonTypes.RekeningkaartType.Crediteur
											|| rk.Mutaties[i].Rek.Type == CommonTypes.RekeningkaartType.Debiteur)
										{
											if (rk.Mutaties[i].Rek.SubType == CommonTypes.RekeningkaartSubtype.BinnenEU
												|| rk.Mutaties[i].Rek.SubType == CommonTypes.RekeningkaartSubtype.BuitenEU)
											{										
												overdrachtBuitenland = true;
											}
										}
										else if (rk.Mutaties[i].Tgr.Type == CommonTypes.RekeningkaartType.Crediteur
											|| rk.Mutaties[i].Tgr.Type == CommonTypes.RekeningkaartType.Debiteur)
										{
											if (rk.Mutaties[i].Tgr.SubType == CommonTypes.RekeningkaartSubtype.BinnenEU
												|| rk.Mutaties[i].Tgr.SubType == CommonTypes.RekeningkaartSubtype.BuitenEU)
											{
												overdrachtBuitenland = true;
											}
										}
										else if (rk.Mutaties[i].Type == CommonTypes.MutatieType.FactuurSplitsing)
										{
											// A split mutation is judged by its parent, fetched by
											// ParentID. A split whose parent is missing or lacks
											// Rek or Tgr is kept.
											CT.Mutatie m = this.Administratie.Mutatie._Select(rk.Mutaties[i].ParentID);
											
											if (m != null && m.Rek != null && m.Tgr != null)
											{
												if ((m.Rek.Type == CommonTypes.RekeningkaartType.Crediteur
													|| m.Rek.Type == CommonTypes.RekeningkaartType.Debiteur)
												&& 	(m.Rek.SubType == CommonTypes.RekeningkaartSubtype.BinnenEU
													|| m.Rek.SubType == CommonTypes.RekeningkaartSubtype.BuitenEU))
												{											
													overdrachtBuitenland = true;
												}
												else if ((m.Tgr.Type == CommonTypes.RekeningkaartType.Crediteur
													|| m.Tgr.Type == CommonTypes.RekeningkaartType.Debiteur)
												&& 	(m.Tgr.SubType == CommonTypes.RekeningkaartSubtype.BinnenEU
													|| m.Tgr.SubType == CommonTypes.RekeningkaartSubtype.BuitenEU))
												{											
													overdrachtBuitenland = true;
												}
											}
										}
										
										if (overdrachtBuitenland)
										{
											rk.Mutaties.RemoveAt(i);
											i--;
										}
									}
								}
								
								// Accounts left without mutations are removed. The remaining
								// accounts, and then the report itself, have their saldo
								// recalculated.
								if (rk.Mutaties.Count == 0)
								{
									r.Children.RemoveAt(j);
								}
								else
								{
									rk.RecalculateSaldo();
								}
							}
						}
						
						r.RecalculateSaldo();
						break;
						
					case "991": //buitenland (EU)
					case "992": //buitenland (non-EU)
					case "993": //inkoop buitenland (EU)
					case "994": //inkoop buitenland (non-EU)
						// The amounts of the foreign-trade reports move into the BTW columns:
						// DebetBTW and CreditBTW take Debet and Credit, which are then zeroed.
						// NietTotaliseren is set to 1 on each account and on the report.
						foreach (CT.Rekeningkaart rk in r.Children)
						{
							rk.DebetBTW = rk.Debet;
							rk.CreditBTW = rk.Credit;
							rk.Debet = new CT.Money(0);
							rk.Credit = new CT.Money(0);
							
							rk.NietTotaliseren = 1;
						}
						r.DebetBTW = r.Debet;
						r.CreditBTW = r.Credit;
						r.Debet = new CT.Money(0);
						r.Credit = new CT.Money(0);
						
						r.NietTotaliseren = 1;
						break;
				}
			}
			
			return r;
		}

		/// <summary>
		/// Builds the revenue or purchase per debtor/creditor report. For each linked
		/// debtor/creditor account, a sub-report is made whose candidate children are all leaf
		/// sales accounts (code 28) or leaf purchase accounts (code 37). The account's mutations
		/// are matched against those candidates, and only non-empty parts are kept.
		/// </summary>
		internal void GenerateOmzetPerDebiteurEnGroep(CT.Rapport r, string mutatieFilter, List<AC.OrderBy> orderBys, string outputValuta)
		{
			int progressId = this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Rapport " + r.Code.ToString());
			int count = 0;

            foreach (CT.RapportLink link in r.LinkedItems)
			{
				// The counter is incremented at the end of the loop, so the first update shows 0
				// of N.
				this.Administratie.BusinessLayer.SetProgressFeedbackAction(progressId, "Rapport " + r.Code.ToString() + " (" + count.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + r.LinkedItems.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");

				CT.Rapport r2 = new CT.Rapport();
				// The link code is read as an account code, matching how LoadRapport fills codes
				// 28 and 37.
				CT.Rekeningkaart rk = this.Administratie.Rekeningschema.Select(link.Code);
				r2.Code = rk.Code;
				r2.Description = rk.Description;

				//Create list of clients (or groups) to retreive
				CommonTypes.RekeningkaartType type = CommonTypes.RekeningkaartType.Verkoop;
				if (r.Code.ToString() == "37") type = CommonTypes.RekeningkaartType.Inkoop;
				foreach (CT.Rekeningkaart r3 in this.Administratie.Rekeningschema.GetAllType(type))
				{
					CT.Index i = this.Administratie.Rekeningschema.RekeningschemaIndex.Find(r3.ID);
					
					if (i != null && i.Children.Count == 0) //alleen onderste bladeren
					{
						r2.LinkedItems.Add(new CT.RapportLink(1, r3.Code));
					}
				}
				
				CT.Rapport childReport = r2;
				
				if (childReport != null)
				{
					// Retreive the selected rekeningkaarten
					BL2.StringCollection rks = new BL2.StringCollection();
					
					foreach (CT.RapportLink item in childReport.LinkedItems)
					{
						if (item.Type == 1)
						{
							rks.Add(item.Code.ToString());
						}
					}
					
					// An empty string is combined in place of report filters, so only
					// mutatieFilter applies here.
					string filters = Administratie.Mutatie.CombineFilters(mutatieFilter, "");
					
					CT.Rekeningkaart childLink = this.Administratie.Rekeningschema.SelectRekeningkaartAndMutaties(childReport.Code, filters, r.ProcessHierarchy, orderBys, outputValuta);
					
					if (childLink != null && childLink.Mutaties.Count > 0)
					{
						// If the childLink is a group, get all the mutaties for its childs
						BL2.IntCollection mutIds = new BL2.IntCollection();
						
						// Mutations whose Tgr is a BTW account are collected by ID; non-deleted
						// mutations with one of those IDs as ParentID are fetched and appended to
						// the same list before matching.
						foreach (CT.Mutatie m in childLink.Mutaties)
						{
							if (m.Tgr.Type == CommonTypes.RekeningkaartType.BTW)
							{
								mutIds.Add(m.ID);
							}
						}
						
						if (mutIds.Count > 0)
						{
							AC.Query q = new AC.Query();
							q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.ParentID, mutIds, AC.ClauseMatchType.ListMatch));
							q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));
							
							foreach (CT.Mutatie m in this.Administratie.Mutatie._Select(q, 99999))
							{
								childLink.Mutaties.Add(m);
							}
						}
						
						foreach (CT.RapportLink item in childReport.LinkedItems)
						{
							if (item.Type == 1)
							{
								CT.Rekeningkaart childCode = this.Administratie.Rekeningschema.Select(item.Code);
								
								if (childCode != null)
								{
									// A clone, so the mutations added here go to a per-report copy
									// and not to the account in the chart.
									childCode = childCode.Clone();
								}
								
								// Matching mutations are swapped, then reduced by their Btw once
								// for each side that is a non-BTW account with a non-zero BTWCode.
								// The mutation objects themselves are changed: Bedrag 121 with Btw
								// 21 becomes 100 when one side qualifies.
								foreach (CT.Mutatie m in childLink.Mutaties)
								{
									if (m.RekNr == item.Code || m.TgrNr == item.Code)
									{
										m.Swap();

										if (m.Rek != null
											&& m.Rek.BTWCode != null
											&& m.Rek.BTWCode.Value != 0			//nog steeds alleen testen op isEmpty
											&& m.Rek.Type != CommonTypes.RekeningkaartType.BTW)
										{
											m.Bedrag = m.Bedrag - m.Btw;
										}
										if (m.Tgr != null
											&& m.Tgr.BTWCode != null
											&& m.Tgr.BTWCode.Value != 0			//nog steeds alleen testen op isEmpty
											&& m.Tgr.Type != CommonTypes.RekeningkaartType.BTW)
										{
											m.Bedrag = m.Bedrag - m.Btw;
										}
										
										childCode.Mutaties.Add(m);
									}
								}
								
								// Only sales/purchase accounts that received mutations are added,
								// and only sub-reports with at least one such child reach r. r's
								// saldo is then recalculated from the result.
								if (childCode.Mutaties.Count > 0)
								{
									childCode.RecalculateSaldo();
									childReport.Children.Add(childCode); //top level saldo bijwerken...
								}
							}
						}
						
						if (childReport.Children.Count > 0)
						{
							childReport.RecalculateSaldo();
							r.Children.Add(childReport); //top level saldo bijwerken...
						}
					}
				}
				
				count++;
			}
			
			r.RecalculateSaldo();
		}
		
		/// <summary>
		/// Collects every debtor/creditor code in the generated trees, reads their records in one
		/// query, and attaches them to accounts, mutations and the 28/37 sub-reports. When there
		/// are no codes, no query runs.
		/// </summary>
		public void LoadDebCredDetails(CT.RapportCollection rc)
		{
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Debiteur gegevens laden");
			
			CT.UniqueB36Collection allCodes = new CT.UniqueB36Collection();
			
			foreach (CT.Rapport r in rc)
			{
				allCodes.Add(GetDebCredCodes(r));
			}
			
			if (allCodes.Count > 0)
			{
				AC.Query q = new AC.Query();
				q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));
				
				// A single code uses an equality clause; several codes use a ListMatch clause.
				if (allCodes.Count == 1)
				{
					q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Code, allCodes.Values[0], AC.ClauseMatchType.Equals));
				}
				else
				{
					q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Code, allCodes.Values, AC.ClauseMatchType.ListMatch));
				}
				
				// Ascending code order is required, since SetDebCred looks records up with
				// BinaryFind.
				q.OrderBy.Add(new AC.OrderBy(AC.ClauseEntity.Code, AC.Direction.Ascending));
				
				CT.DebCredCollection dcc = this.Administratie.DebCred._Select(q);
				
				foreach (CT.Rapport r in rc)
				{
					SetDebCred(r, dcc);
				}
			}

			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Debiteur gegevens geladen");
		}
		
		/// <summary>
		/// Walks the tree recursively. Accounts contribute their own code, plus the codes of their
		/// mutations' Rek and Tgr when these are debtors or creditors.
		/// </summary>
		private CT.UniqueB36Collection GetDebCredCodes(CT.Rapport r)
		{
			CT.UniqueB36Collection ubc = new CT.UniqueB36Collection();
			
			foreach (CT.BaseEntity be in r.Children)
			{
				if (be is CT.Rekeningkaart)
				{
					ubc.Add(GetDebCredCodes((CT.Rekeningkaart) be));
				}
				if (be is CT.Rapport)
				{
					// Under codes 28 and 37 the sub-reports carry a debtor/creditor account code,
					// so that code is collected as well.
					if (r.Code.ToString() == "28" ||  r.Code.ToString() == "37")
					{
						ubc.Add(((CT.Rapport) be).Code);
					}
					ubc.Add(GetDebCredCodes((CT.Rapport) be));
				}
			}
			
			return ubc;
		}
		
		//kan rekursief
		private void SetDebCred(CT.Rapport r, CT.DebCredCollection dcc)
		{
			// Mirrors GetDebCredCodes: the same recursive walk, but it assigns the record found by
			// code instead of collecting the code.
			foreach (CT.BaseEntity be in r.Children)
			{
				if (be is CT.Rekeningkaart)
				{
					SetDebCred((CT.Rekeningkaart) be, dcc);
				}
				if (be is CT.Rapport)
				{
					if (r.Code.ToString() == "28" ||  r.Code.ToString() == "37")
					{
						((CT.Rapport) be).DebCred = dcc.BinaryFind(((CT.Rapport) be).Code);
					}
					SetDebCred((CT.Rapport) be, dcc);
				}
			}
		}
		
		//kan rekursief
		private void SetDebCred(CT.Rekeningkaart rk, CT.DebCredCollection dcc)
		{
			// Debtor/creditor accounts get their own record; each mutation's Rek and Tgr get
			// theirs when they are debtors or creditors.
			if (rk.Type == CommonTypes.RekeningkaartType.Debiteur || rk.Type == CommonTypes.RekeningkaartType.Crediteur)
			{
				rk.DebCred = dcc.BinaryFind(rk.Code);
			}
			
			foreach (CT.Mutatie m in rk.Mutaties)
			{
				if (m.Rek != null)
				{
					if (m.Rek.Type == CommonTypes.RekeningkaartType.Debiteur || m.Rek.Type == CommonTypes.RekeningkaartType.Crediteur)
					{
						m.Rek.DebCred = m.DebCred = dcc.BinaryFind(m.Rek.Code);
					}
				}
				if (m.Tgr != null)
				{
					if (m.Tgr.Type == CommonTypes.RekeningkaartType.Debiteur || m.Tgr.Type == CommonTypes.RekeningkaartType.Crediteur)
					{
						// When both sides of a mutation qualify, m.DebCred ends up with the Tgr
						// record because it is assigned last.
						m.Tgr.DebCred = m.DebCred = dcc.BinaryFind(m.Tgr.Code);
					}
				}
			}
		}
		
		private CT.UniqueB36Collection GetDebCredCodes(CT.Rekeningkaart rk)
		{
			CT.UniqueB36Collection ubc = new CT.UniqueB36Collection();
			
			if (rk.Type == CommonTypes.RekeningkaartType.Debiteur || rk.Type == CommonTypes.RekeningkaartType.Crediteur)
			{
				ubc.Add(rk.Code);
			}
			
			foreach (CT.Mutatie m in rk.Mutaties)
			{
				if (m.Rek != null)
				{
					if (m.Rek.Type == CommonTypes.RekeningkaartType.Debiteur || m.Rek.Type == CommonTypes.RekeningkaartType.Crediteur)
					{
						ubc.Add(m.Rek.Code);
					}
				}
				if (m.Tgr != null)
				{
					if (m.Tgr.Type == CommonTypes.RekeningkaartType.Debiteur || m.Tgr.Type == CommonTypes.RekeningkaartType.Crediteur)
					{
						ubc.Add(m.Tgr.Code);
					}
				}
			}
			
			return ubc;
		}
		
		/// <summary>
		/// Returns every non-deleted report with a positive ID, in code order, built-in records
		/// included.
		/// </summary>
		public CT.RapportCollection LoadAll()
		{
			CT.RapportCollection result = new CT.RapportCollection();

			AC.Query q = new AC.Query();
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.ID, 0, AC.ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));
			q.OrderBy.Add(new AC.OrderBy(AC.ClauseEntity.Code));

			return this.Select(q);
		}

		/// <summary>
		/// Replaces the stored links of the report with this code, drops every cache and raises a
		/// change event. The table is left untouched when the code is unknown.
		/// </summary>
		public void SetLinkedItems(CT.B36 rapportCode, CT.RapportLinkCollection links)
		{
			CT.Rapport r = this.Select(rapportCode);
			
			if (r != null)
			{
				((RapportTable) this.DLTable).SetLinkedItems(r.ID, links);
			}
			
			this.ClearCache();
			
			OnRapportChanged(CommonTypes.Data.Action.Update, new CT.RapportCollection(r));
		}

		/// <summary>
		/// Replaces links by report ID, with account codes and report codes in separate lists. It
		/// clears the caches but raises no event.
		/// </summary>
		public void SetLinkedItems(int rID, List<CT.B36> kaarten, List<CT.B36> rapporten)
		{
			((RapportTable) this.DLTable).SetLinkedItems(rID, kaarten, rapporten);
			this.ClearCache();
		}
		
		/// <summary>
		/// Returns the reports that link to code with link type itemType. The ID list per code is
		/// memoised per type; types other than 0 and 1 bypass the memo and query every time. A code
		/// with no linking reports yields an empty collection without a further select.
		/// </summary>
		public CT.RapportCollection RapportForLinkedItem(CT.B36 code, int itemType)
		{
			BL2.IntCollection ints = new BL2.IntCollection();
			bool inCache = false;

			if (itemType == 0)
			{
				if (this.LinkCacheType0.ContainsKey(code))
				{
					ints = this.LinkCacheType0[code];
					inCache = true;
				}
			}
			else if (itemType == 1)
			{
				if (this.LinkCacheType1.ContainsKey(code))
				{
					ints = this.LinkCacheType1[code];
					inCache = true;
				}
			}
			
			if (!inCache)
			{
				ints = ((RapportTable) this.DLTable).RapportForLinkedItem(code, itemType);

				if (itemType == 0)
				{
					this.LinkCacheType0.Add(code, ints);
				}
				else if (itemType == 1)
				{
					this.LinkCacheType1.Add(code, ints);
				}
			}

			if (ints.Count == 0)
				return new CT.RapportCollection();

			return base.Select(ints);
		}

		/// <summary>
		/// True when the report exists and some report links to it as a type 0 sub-report.
		/// </summary>
		public bool RapportInUse(CT.B36 code)
		{
			CT.Rapport r = this.Select(code);

			return ((r != null) && this.RapportInUse(r.ID));
		}

		public bool RapportInUse(int id)
		{
			bool Result = false;

			CT.Rapport r = this._Select(id);

			// RapportForLinkedItem always returns a collection, never null, so this is true
			// when at least one report links to this report.
			if ((r != null) && this.Administratie.Rapport.RapportForLinkedItem(r.Code, 0).Count > 0)
			{
				Result = true;
			}

			return Result;
		}
		
		/// <summary>
		/// An account is in use when it exists and some report links to it as type 1.
		/// </summary>
		public bool RekeningkaartInUse(CT.B36 code)
		{
			CT.Rekeningkaart rk = this.Administratie.Rekeningschema.Select(code);
			
			if (rk == null) return false;
			
			if (RapportForLinkedItem(rk.Code, 1).Count > 0)	return true;
			
			return false;
		}

		/// <summary>
		/// Deletes the type 1 links for these account codes through the table layer.
		/// </summary>
		internal void RemoveRekeningkaart(CT.B36Collection codes)
		{
			((RapportTable) this.DLTable).RemoveLink(codes, 1);
		}

		internal void RemoveRekeningkaart(CT.B36 code)
		{
			RemoveRekeningkaart(new CT.B36Collection(code));
		}

		/// <summary>
		/// A duplicate is another non-deleted record with the same code. The ID clause excludes the
		/// item itself, so saving an existing report does not flag it.
		/// </summary>
		public override bool IsDuplicate(CT.Rapport item)
		{
			// Check unique DBObject columns
			AC.Query q = new AC.Query();
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Code, item.Code.Value, AC.ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.ID, item.ID, AC.ClauseMatchType.NotEqual));

			if (this._SelectID(q, 1).Count > 0)
			{
				return true;
			}
			
			return false;
		}

		#endregion

		#region ############# Extra ################

		/// <summary>
		/// Empties the report table, removes the link rows and drops the caches.
		/// </summary>
		public void DeleteTable()
		{
			((RapportTable) this.DLTable).TruncateTable();
			((RapportTable) this.DLTable).CleanupLinkTable();
			//Clear cache
			this.ClearCache();
		}
		
		public void DeleteRapportOnly()
		{
			((RapportTable) this.DLTable).DeleteRapportOnly();
		}
		
		/// <summary>
		/// Copies all reports from source to destination. The destination table is emptied only
		/// when the source has reports. Each item's ID is taken from a report with the same code
		/// found through this object's Select, or set to 0, which makes Import insert it; links are
		/// rewritten in either case. Progress is reported every 10 items and once at the end, and
		/// the result is always true.
		/// </summary>
		public bool ImportExport(Administratie source, Administratie destination, string msg)
		{
			//We don't require to load the links here since this will all be replaced
			//We also don't check for dupe rapport, only dupe rapportcodes (case sensitive!!)
			AC.Query q = new AC.Query();
			q.Clauses.InnerClause.Add(new AC.Clause(AC.ClauseEntity.Deleted, 0, AC.ClauseMatchType.Equals));

			//Load and add
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Rapporten " + msg + "...");
			
			CT.RapportCollection items = source.Rapport.LoadAll();
			
			if (items.Count > 0)
			{
				destination.Rapport.DeleteTable();

				int count = 0;
				foreach (CT.Rapport i in items)
				{
					CT.Rapport r = this.Select(i.Code);
					if (r != null)
					{
						i.ID = r.ID;
					}
					else
					{
						i.ID = 0;
					}

					destination.Rapport.Import(i, true, true);
					
					count++;
					if (count % 10 == 0)
					{
						this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Rapporten " + count.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
				}

				this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Rapporten " + count.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			return true;
		}

		/// <summary>
		/// Inserts the item when its ID is 0 and, if processLinks is set, rewrites its links: type
		/// 0 links go to the report-code list and every other type to the account-code list.
		/// </summary>
		public void Import(CT.Rapport item, bool processLinks, bool keepCM)
		{
			if (item.ID == 0)
			{
				this._Insert(item, keepCM);
			}

			if (processLinks)
			{
				List<CT.B36> rapCodes = new List<CT.B36>();
				List<CT.B36> rekCodes = new List<CT.B36>();
				
				foreach (CT.RapportLink link in item.LinkedItems)
				{
					if (link.Type == 0)
					{
						rapCodes.Add(link.Code);
					}
					else
					{
						rekCodes.Add(link.Code);
					}
				}
				
				this.SetLinkedItems(item.ID, rekCodes, rapCodes);
			}
		}
		
		/// <summary>
		/// Empties the ID cache and replaces both link memos with new dictionaries.
		/// </summary>
		public void ClearCache()
		{
			if (this.Cache != null)
			{
				this.Cache.Clear();
			}
			
			this.LinkCacheType0 = new Dictionary<CT.B36, BL2.IntCollection>();
			this.LinkCacheType1 = new Dictionary<CT.B36, BL2.IntCollection>();
		}
		
		protected override CT.Rapport FindInCache(int id)
		{
			return (CT.Rapport) this.Cache.BinaryFind(id);
		}
		
		/// <summary>
		/// Inserts the item at its ID position so Cache stays sorted; an item whose ID is already
		/// present is ignored. A binary search narrows the window to at most four entries, then a
		/// linear scan finds the slot. With IDs 2,5,8,11,14,17 and a new ID 9: index 3 holds 11, so
		/// j becomes 3; the scan of 2,5,8 finds nothing larger, and the item is inserted at index
		/// 3.
		/// </summary>
		internal override void AddToCache(CT.Rapport item)
		{
			if (item == null)
			{
				return;
			}

			int i = 0;
			int j = this.Cache.Count;

			while ((j - i) > 4)
			{
				int mid = (i + j) / 2;

				if (this.Cache[mid].ID == item.ID)
				{
					return;
				}
				else if (this.Cache[mid].ID < item.ID)
				{
					i = mid;
				}
				else
				{
					j = mid;
				}
			}

			for (int k = i; k < j; k++)
			{
				if (this.Cache[k].ID == item.ID)
				{
					return;
				}
				else if (this.Cache[k].ID > item.ID)
				{
					this.Cache.Insert(k, item);
					return;
				}
			}

			if (j < this.Cache.Count)
			{
				this.Cache.Insert(j, item);
			}
			else
			{
				this.Cache.Add(item);
			}
		}

		/// <summary>
		/// Linear search by code, returning the first match or null. The cache is ordered by ID, so
		/// a binary search by code is not possible.
		/// </summary>
		protected static CT.Rapport FindCode(CT.B36 code, CT.RapportCollection items)
		{
			foreach (CT.Rapport r in items)
			{
				if (r.Code == code)
				{
					return r;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the reports whose IDs the table layer reports from its missing-link check, or an
		/// empty collection when there are none.
		/// </summary>
		public CT.RapportCollection CheckLinks()
		{
			CT.RapportCollection result = new CT.RapportCollection();

			BL2.IntCollection ids = ((RapportTable) this.DLTable).GetRapIDsWithMissingLink();

			if (ids.Count > 0)
			{
				result = this.Select(ids);
			}

			return result;
		}
		
		#endregion
	}
}

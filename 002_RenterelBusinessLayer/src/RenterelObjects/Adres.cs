/*
 * Applies the rules for address records: whether importing is allowed, filling fields by entity
 * name, insert-or-update, and undeleting system addresses. Entirely empty addresses are never
 * written: _Insert reports success with ID 0 instead, and InsertUpdate then returns that 0.
 */
using System;
using Renterel.DataLayer.Tables;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using AdresEntity = CommonTypes.Entities.Adres;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class Adres : AdresBase
	{
		public Adres(Administratie blRoot, AdresTable table) : base(blRoot, table)
		{
		}

		internal void Cleanup()
		{
			// Hands the Debiteur and Crediteur AdresType values to the table's ClearType.
			DLTable.ClearType((int)AdresType.Debiteur);
			DLTable.ClearType((int)AdresType.Crediteur);
		}

		public override bool CanImport()
		{
			if (SystemRecordsOnly())
				return false;

			//check if there are any adressen
			Query q = new Query();
			// Importing is allowed only when at least one non-system address with an ID above zero
			// exists.
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.System, 0, ClauseMatchType.Equals));

			if (Select(q, 1).Count > 0)
				return true;

			return false;
		}

		public void FromDisplayString(AdresEntity item, string entityName, string value)
		{
			// Names are matched case-sensitively, and an unknown name leaves the item unchanged.
			switch (entityName)
			{
				case SecurityTable:
					item.Adres = value;
					break;
				case "naam1":
					item.Naam1 = value;
					break;
				case "naam2":
					item.Naam2 = value;
					break;
				case "postcode":
					item.Postcode = value;
					break;
				case "plaats":
					item.Plaats = value;
					break;
				case "staat":
					item.Staat = value;
					break;
				case "land":
					item.Land = value;
					break;
				case "tel":
					item.Tel = value;
					break;
				case "fax":
					item.Fax = value;
					break;
				case "mail":
					item.Mail = value;
					break;
				case "format":
					item.Format = value;
					break;	
			}

		}

		internal int InsertUpdate(AdresEntity item)
		{
			int result = 0;
			// ID 0 means the address is not stored yet. For example, a new address is inserted and
			// its new Id is returned, while an address with ID 12 is updated and 12 is returned.
			if (item.ID == 0)
				result = Insert(item).Id;
			else
			{
				Update(item);
				result = item.ID;
			}
			return result;
		}

		internal override TransactionResult _Insert(AdresEntity item, bool keepCM)
		{
			//if everything is empty, don't insert (user forgot to erase items)
			if (!item.IsEmpty)
				return base._Insert (item, keepCM);

			// Reports success with ID 0 and zero elapsed time, so callers see no error for a
			// skipped empty address.
			return new TransactionResult(true, 0, 0, TimeSpan.Zero);
		}

		internal void Undelete(int id)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, id, ClauseMatchType.Equals));
			// Only system records with this ID are restored.
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.System, 1, ClauseMatchType.Equals));

			AdresCollection adressen = Select(q);
			foreach (AdresEntity adres in adressen)
				if (adres.ID > 0)
					_Undelete(adres.ID);
		}

		public override bool IsDuplicate(AdresEntity item)
		{
			return false;
		}
	}
}

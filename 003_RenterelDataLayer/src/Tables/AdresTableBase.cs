/*
 * Base for address tables. Derived classes supply querying, truncation and the column values for
 * insert and update. This class turns DataTables into Adres collections and routes single-item and
 * collection inserts and updates to the inherited helpers. The single-id and query overloads of
 * Select delegate to the abstract overloads.
 */
using System.Collections.Generic;
using System.Data;
using Renterel.DataLayer;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Data;
using MelriNor;

namespace Renterel.DataLayer.Tables
{
	public abstract class AdresTableBase : AdministratieTable
	{
		#region Constructors

		protected AdresTableBase(Administratie database)
			: base(database)
		{
		}

		#endregion Constructors

		#region Public methods

		public abstract void ClearType(int type);
		public abstract RawTable SelectAllRaw();
		public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);

		public virtual AdresCollection Select(Query q)
		{
			// A count of 0 is passed on to the abstract Select(q, count).
			return Select(q, 0);
		}
		public virtual Adres Select(int id, bool deleted)
		{
			// The id is wrapped in a one-element collection. The first match is returned, or null
			// when none is found.
			AdresCollection c = Select(new IntCollection(id), deleted);
			if (c.Count > 0)
			{
				return c[0];
			}
			else
			{
				return null;
			}
		}
		public abstract AdresCollection Select(Query q, int count);
		public abstract AdresCollection Select(IntCollection ids, bool deleted);
		
		internal AdresCollection DataTableToCollection(DataTable dt)
		{
			AdresCollection coll = new AdresCollection();
			foreach (DataRow row in dt.Rows)
			{
				// Each row is filled into a new Adres, keeping the DataTable's row order.
				coll.Add(GetEntity(row, new Adres()));
			}
			return coll;
		}
		internal Adres GetEntity(DataRow dr)
		{
			Adres item = new Adres();
			GetEntity(dr, item);
			return item;
		}

		// Insert.
		public TransactionResult Insert(Adres item, bool keepCM)
		{
			// The table name "adres" is passed explicitly on insert, unlike Update, which passes
			// only the item and keepCM.
			return _Insert(item, "adres", keepCM);
		}
		public virtual TransactionResult Insert(AdresCollection items, bool keepCM)
		{
			return _Insert(items, "adres", keepCM);
		}

		// Update.
		public TransactionResult Update(Adres item, bool keepCM)
		{
			return _Update(item, keepCM);
		}
		public virtual TransactionResult Update(AdresCollection items, bool keepCM)
		{
			return _Update(items, keepCM);
		}

		/// <summary>
		/// Derived classes map an Adres to column/value pairs, and the insert flag lets them vary
		/// the set between insert and update.
		/// </summary>
		protected abstract Dictionary<string, string> InsertUpdateValues(Adres actualItem, bool insert, bool keepCM);

		#region public abstract void TruncateTable()
		/// <summary>
		/// Verwijdert alle rijen. Is sneller dan een DELETE-query, maar de ID's beginnen van voor.
		/// </summary>
		public abstract void TruncateTable();
		#endregion public abstract void TruncateTable()

		#endregion Public methods
	}
}

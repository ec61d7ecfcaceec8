using System.Collections.Generic;
using System.Data;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using CommonTypes.Data;
using Renterel.DataLayer;
using MelriNor;
using MelriNor.Data;
using Conv = MelriNor.Conversions;

namespace Renterel.DataLayer.Tables
{
	/// <summary>
	/// Abstract table access for currencies; subclasses supply the SQL.
	/// </summary>
	public abstract class ValutaTableBase : AdministratieTable
	{
		public abstract RawTable SelectAllRaw();
		public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
		public virtual ValutaCollection Select(Query q)
		{
			return this.Select(q, 0);
		}
		public abstract ValutaCollection Select(Query q, int count);

		/// <summary>
		/// Returns the first match of a one-id lookup, or null when no row is found.
		/// </summary>
		public virtual Valuta Select(int id, bool deleted)
		{
			ValutaCollection coll = this.Select(new IntCollection(id), deleted);
			if (coll.Count > 0) return coll[0];
			return null;
		}
		public abstract ValutaCollection Select(IntCollection ids, bool deleted);
		public abstract void TruncateTable();
		protected ValutaTableBase(Administratie database) : base(database) { }

		#region Insert/Update Valuta

		/// <summary>
		/// Converts a DataTable to a Collection of Valuta Classes, assumes that the row contains all keynames properly
		///  Are used by Insert/Update and Select Methods Internally
		/// </summary>
		/// <param name="dt">DataTable to convert</param>
		/// <returns></returns>
		internal ValutaCollection DataTableToCollection(DataTable dt)
		{
			ValutaCollection Coll = new ValutaCollection();
			foreach (DataRow dr in dt.Rows)
			{
				Coll.Add(this.GetEntity(dr, new Valuta()));
			}
			return Coll;
		}

		/// <summary>
		/// Converts a DataRow to a Valuta Class, assumes that the row contains all keynames properly
		/// Is used by Insert/Update and Select Methods Internally
		/// </summary>
		/// <param name="dr">DataRow to convert</param>
		/// <returns></returns>
		internal Valuta GetEntity(DataRow dr)
		{
			Valuta entity = new Valuta();
			this.GetEntity(dr, entity);
			return entity;
		}
		public TransactionResult Insert(Valuta item, bool keepCM)
		{
			return this._Insert(item, "Valuta", keepCM);
		}
		public virtual TransactionResult Insert(ValutaCollection items, bool keepCM)
		{
			return this._Insert(items, "Valuta", keepCM);
		}
		public TransactionResult Update(Valuta item, bool keepCM)
		{
			return this._Update(item, keepCM);
		}
		public virtual TransactionResult Update(ValutaCollection items, bool keepCM)
		{
			return this._Update(items, keepCM);
		}

		protected abstract Dictionary<string, string> InsertUpdateValues(Valuta actualItem, bool insert, bool keepCM);

		#endregion
	}

	public abstract class ValutaTable : ValutaTableBase
	{
		protected ValutaTable(Administratie database): base(database) { }
	}
}//end namespace

/*
 * Manages the stored administrations: loading the non-deleted ones, choosing the active one and
 * reading an administration's boekjaren. Every entity that comes from Select or CreateEmptyItem
 * gets its own Clone of the business layer's SpecialPath. Change notifications are dropped while
 * Master.DisableEvents is set.
 */
using System;
using Renterel.DataLayer.Tables;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes.Exceptions;
using Action = CommonTypes.Data.Action;
using AdministratieInfoEntity = CommonTypes.Entities.AdministratieInfo;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class AdministratieInfo : AdministratieInfoBase
	{
		public delegate void ActiveAdministratieChangedHandler(AdministratieInfoEntity admin, int boekjaarID);

		public AdministratieInfo(Master blRoot, AdministratieInfoTable table) : base(blRoot, table)
		{
		}

		#region changed events

		public event ActiveAdministratieChangedHandler ActiveAdministratieChanged;

		protected virtual void OnActiveAdministratieChanged(AdministratieInfoEntity admin, int boekjaarID)
		{
			if (ActiveAdministratieChanged != null)
				ActiveAdministratieChanged(admin, boekjaarID);
		}

		protected override void OnAdministratieInfoChanged(Action action, AdministratieInfoCollection items)
		{
			if (Master.DisableEvents)
				return;

			base.OnAdministratieInfoChanged(action, items);
		}

		internal override void PostSelect(AdministratieInfoEntity item)
		{
			base.PostSelect (item);
			item.SpecialPath = Master.BusinessLayer.SpecialPath.Clone();
		}

		public override AdministratieInfoEntity CreateEmptyItem()
		{
			AdministratieInfoEntity item = base.CreateEmptyItem();
			item.SpecialPath = Master.BusinessLayer.SpecialPath.Clone();
			item.UserName = "";
			item.Password = "";
			item.DBServer = "";
			return item;
		}

		#endregion

		public AdministratieInfoCollection LoadAll()
		{
			Query q = new Query();
			// ID > 0 and Deleted == 0 keep out deleted rows and rows without a positive ID, and
			// the results are sorted by Naam.
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.OrderBy.Add(new OrderBy(ClauseEntity.Naam));
			return Select(q);
		}

		public void SetActive(int id)
		{
			SetActive(id, 0);
		}

		/// <summary>
		/// Subscribers run before "adminactief" is written, so during the event the setting still
		/// holds the previous ID. An unknown id notifies with (null, 0) and leaves the setting as
		/// it was.
		/// </summary>
		public void SetActive(int id, int boekjaarID)
		{
			AdministratieInfoEntity ai = _Select(id);
			if (ai != null)
			{
				// notify event
				OnActiveAdministratieChanged(ai, boekjaarID);
				Master.Settings.SetSetting("adminactief", ai.ID.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			else
			{
				// notify event
				OnActiveAdministratieChanged(null, 0);
			}
		}

		public BoekjaarCollection GetBoekjaren(AdministratieInfoEntity ai)
		{
			BoekjaarCollection bjs = new BoekjaarCollection();
			Administratie a = null;
			try
			{
				// peek since we only want to read here anyway, this makes sure seperate connection isn't used
				a = Master.BusinessLayer.PeekAdministratie(ai);
				if (a != null)
				{
					// A NoRenterel administration returns an empty collection without running a
					// query; otherwise the non-deleted boekjaren come back with the newest
					// StartDatum first.
					if (ai.CheckResult != CheckAdminInfoResult.NoRenterel)
					{
						Query q = new Query();
						q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
						q.OrderBy.Add(new OrderBy(ClauseEntity.StartDatum, Direction.Descending));
						bjs = a.Boekjaar._Select(q);
					}
				}
				else
					ai.DBError = true;
			}
			catch (Exception ex)
			{
				// Errors are not rethrown: the caller gets the empty collection and must check
				// DBError and LastException.
				ai.LastException = ex;
				ai.DBError = true;
			}
			finally
			{
				// Runs on success and failure alike, so a peeked administration is always closed
				// and disposed.
				if (a != null)
				{
					a.Close();
					a.Dispose();
				}
			}

			// Each boekjaar is linked back to the administration it was read from.
			foreach (CommonTypes.Entities.Boekjaar bj in bjs)
				bj.AI = ai;

			return bjs;
		}

		public void UpdateFQPath(AdministratieInfoEntity ai)
		{
			DLTable.Update(ai, false);
		}

		internal override void PreUpdate(AdministratieInfoEntity item, Action action)
		{
			if (action == Action.Reload) // this is sent by the lockprovider for instance to indicate a change somewhere in the path info, so clear FQ path
			{
				// Only a non-null path is blanked; a null LastFQPath stays null.
				if (item.LastFQPath != null)
					item.LastFQPath = "";
			}
			base.PreUpdate (item, action);
		}

		public override bool IsDuplicate(AdministratieInfoEntity item)
		{
			// No duplicate check is made here.
			return false;
		}
	}
}

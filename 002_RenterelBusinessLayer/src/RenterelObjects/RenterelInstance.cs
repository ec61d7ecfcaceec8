/*
 * Keeps one table row per running instance, keyed by a GUID, holding its IPv4 address, a port and
 * the UTC time of its last poll. An instance registers with Enlist and refreshes LastPoll through
 * SetLastPoll. Rows are removed one at a time by GUID or together through DeleteExpired.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Renterel.DataLayer.Tables;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using RenterelInstanceEntity = CommonTypes.Entities.RenterelInstance;
using DateTime = System.DateTime;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class RenterelInstance : RenterelInstanceBase
	{
		public RenterelInstance(Administratie blRoot, RenterelInstanceTable table) : base(blRoot, table)
		{
		}

		public void Enlist(string guid)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Guid, guid, ClauseMatchType.Equals));
			RenterelInstanceEntity ai = null;
			// Enlisting a GUID that is already registered does nothing, so repeated calls create
			// no extra rows.
			if (_Select(q).Count == 0)
			{
				ai = new RenterelInstanceEntity();
				ai.Guid = guid;
				ai.IP = GetMyIp();
				ai.Port = "0";
				ai.LastPoll = DateTime.UtcNow;
				Insert(ai);
			}
		}
		
		public void Remove(string guid)
		{
			DLTable.Delete(guid);
		}
		
		public void DeleteExpired()
		{
			DLTable.DeleteExpired();
		}
		
		protected string GetMyIp()
		{
			string result = "?";
			// Takes the first IPv4 address of this host, or "?" when it has none.
			foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
				if (ip.AddressFamily == AddressFamily.InterNetwork)
				{
					result = ip.ToString();
					break;
				}
			return result;
		}

		public void SetLastPoll()
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Guid, Administratie.BusinessLayer.InstanceGuid, ClauseMatchType.Equals));
			RenterelInstanceEntity ai = null;
			RenterelInstanceCollection ais = _Select(q);
			if (ais.Count > 0)
			{
				ai = ais[0];
				ai.LastPoll = DateTime.UtcNow;
				Update(ai);
			}
		}

		internal void EventCleanup()
		{
			// Database event cleanup runs only when the table reports no listeners.
			if (DLTable.GetListenerCount() == 0)
				Administratie.DBEvents.Cleanup();
		}

		public override bool IsDuplicate(RenterelInstanceEntity item)
		{
			return false;
		}
	}
}

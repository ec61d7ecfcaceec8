/*
 * MasterSettings puts a read cache in front of a MasterSettingsTable. GetSetting looks in the
 * cache first and fills it from the table. SetSetting writes through to the table, evicts the key
 * and raises SettingsChanged. Form state is stored as an XML string under a key, and the
 * registration data is read and written as a group of "reg..." keys, with demo mode replacing or
 * skipping them.
 */
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Xml;
using Renterel.DataLayer.Tables;
using System.Collections.Generic;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class MasterSettings : MasterBase
	{
		protected MasterSettingsTable DLTable;
		/// <summary>
		/// Holds only non-empty values read from the table, so a missing or empty setting is looked
		/// up in the table again on every request.
		/// </summary>
		protected Dictionary<string, string> Cache = new Dictionary<string, string>();		

		internal MasterSettings(Master blRoot, MasterSettingsTable dlTable)
			: base(blRoot)
		{
			this.DLTable = dlTable;
		}
		public void Init() { }

        #region events

        /// <summary>
        /// Raised after every SetSetting, including each single field written by
        /// SetRegistratieData.
        /// </summary>
        public event SettingsChangedHandler SettingsChanged;
		public delegate void SettingsChangedHandler();

		protected virtual void OnSettingsChanged()
		{
			if (SettingsChanged != null)
				SettingsChanged();
		}
        #endregion
        
		/// <summary>
		/// If the stored text cannot be parsed, the XmlException is caught and a fresh
		/// &lt;formstate/&gt; document is returned, so callers always get a document.
		/// </summary>
		public Document LoadFormState(string key)
		{
			string val = this.GetSetting(key);
			
			Document doc = new Document("<formstate/>");
			try
			{
				doc.LoadXml(val);
			}
			catch (System.Xml.XmlException)
			{
				doc = new Document("<formstate/>");
			}
			return doc;
		}

		public void SaveFormState(string key, Document formState)
		{
			this.SetSetting(key, formState.OuterXml);
		}
		
		public string GetSetting(string key)
		{
			return GetSetting(key, "");
		}

		/// <summary>
		/// The lookup order is cache, then table. A null or empty table value returns defaultValue
		/// and is not cached, so different defaults for the same key are each honoured.
		/// </summary>
		public string GetSetting(string key, string defaultValue)
		{
			if (Cache.ContainsKey(key))
				return Cache[key];
			
			string value = this.DLTable.GetSetting(key);
			if (value == null || value.Length == 0)
				return defaultValue;
			if (!Cache.ContainsKey(key))
				Cache.Add(key, value);
			return value;
		}

		/// <summary>
		/// Key and value are trimmed before storing, so value must not be null. Removing the cache
		/// entry makes the next GetSetting re-read the table instead of returning the old value.
		/// </summary>
		public void SetSetting(string key, string value)
		{
			this.DLTable.SetSetting(key.Trim(), value.Trim());
			if (Cache.ContainsKey(key))
				Cache.Remove(key);
			OnSettingsChanged();
		}

		/// <summary>
		/// In demo mode fixed placeholder values are returned and BtwNr is left unset. Otherwise
		/// each field comes from its own key, and a missing key gives "".
		/// </summary>
		public CommonTypes.Entities.Registratie GetRegistratieData()
		{
			CommonTypes.Entities.Registratie r = new CommonTypes.Entities.Registratie();
			if (Master.BusinessLayer.DemoVersion)
			{
                r.Adres = "Voorbeeldstraat 1";
                r.Land = "Nederland";
                r.BedrijfsNaam = "Renterel 4 Demoversie";
                r.Plaats = "Voorbeeldstad";
                r.Postcode = "1234 AB";
                r.SerieNummer = "0";
            }
			else
			{
                r.Adres = GetSetting("regadres");
                r.BedrijfsNaam = GetSetting("regnaam");
                r.Land = GetSetting("regland");
                r.Plaats = GetSetting("regplaats");
                r.Postcode = GetSetting("regpostcode");
                r.SerieNummer = GetSetting("regserienr");
                r.BtwNr = GetSetting("regbtwnr");
			}
			return r;
		}

		/// <summary>
		/// Does nothing in demo mode. Null fields are skipped, so only the supplied fields are
		/// overwritten, and each write raises its own SettingsChanged.
		/// </summary>
		public void SetRegistratieData(CommonTypes.Entities.Registratie r)
		{
			if (!Master.BusinessLayer.DemoVersion)
			{
                if (r.Adres != null)
                    SetSetting("regadres", r.Adres);
                if (r.BedrijfsNaam != null)
                    SetSetting("regnaam", r.BedrijfsNaam);
                if (r.Land != null)
                    SetSetting("regland", r.Land);
                if (r.Plaats != null)
                    SetSetting("regplaats", r.Plaats);
                if (r.Postcode != null)
                    SetSetting("regpostcode", r.Postcode);
                if (r.SerieNummer != null)
                    SetSetting("regserienr", r.SerieNummer);
                if (r.BtwNr != null)
                    SetSetting("regbtwnr", r.BtwNr);
			}
        }

        /// <summary>
        /// Only "n" or "N" gives Numeriek; any other value, including a missing setting (""), gives
        /// Alfabetisch.
        /// </summary>
        public SortMode ToSortMode(string key)
        {
            string sortStr = GetSetting(key);
            if (sortStr == "n" || sortStr == "N")
            {
                return SortMode.Numeriek;
            }
            return SortMode.Alfabetisch;
        }
    }
}

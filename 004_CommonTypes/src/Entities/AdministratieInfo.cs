/*
 * Extends AdministratieInfoBase with the linked Registratie, error state and a file path. It works
 * out from the database type whether the database is file based, and lets name lookups reach into
 * the Registratie through a prefixed key.
 */
using System;

using CommonTypes.Configuration;
using CommonTypes.Feedback;

using MelriNor.Data;

namespace CommonTypes.Entities
{
	/// <summary>
	/// Administratie info
	/// </summary>
	[Serializable]
	public class AdministratieInfo : AdministratieInfoBase
	{
        public Registratie Registratie;
        public bool DBError;
        public SpecialPath SpecialPath;
        public Exception LastException;
        public string FullPath;
        public CheckAdminInfoResult CheckResult;

        public bool FileBased
        {
            get
            {
                // Only SQLite counts as file based; SQLServer and any other DatabaseType value
                // give false.
                switch(Type)
                {
                    case DatabaseType.SQLServer:
                        return false;
                    case DatabaseType.SQLite:
                        return true;
                }
                return false;
            }
        }

        public override object this[string entityName]
        {
            get
            {
                // A key such as "registratie.naam", with the prefix in any case, is stripped to
                // "naam" and asked of Registratie; when Registratie is null the full key goes to
                // the base indexer instead.
                if (entityName.StartsWith("registratie.", StringComparison.OrdinalIgnoreCase) && Registratie != null)
                {
                    return Registratie[entityName.Substring("registratie.".Length)];
                }
                return base[entityName];
            }
        }

        #region Constructors
        public AdministratieInfo()
        {
        }

        public AdministratieInfo(int id)
            : base(id)
        {
        }
        #endregion
    }
}

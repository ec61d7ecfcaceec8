/*
 * Master builds business-layer wrappers for administration info, settings and printers around the
 * data-layer objects of the IxviVio it receives. Init must then be called to initialize the info
 * and settings wrappers; the printers wrapper gets no Init call here. CheckMailConfig reads mail
 * settings to decide whether mail sending is configured.
 */
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor;
using Renterel.DataLayer.Tables;

namespace Renterel.BusinessLayer.RenterelObjects
{
    public class Master : MasterBase
    {
        public bool DisableEvents;
        public AdministratieInfo AdministratieInfo;
        public MasterSettings Settings;
        public RenterelPrinter Printers;
        internal IxviVio BusinessLayer;

        #region ctor
        /// <summary>
        /// The base gets null, and each wrapper receives this Master plus the matching object from
        /// bl.dlMaster.
        /// </summary>
        public Master(IxviVio bl)
            : base(null)
        {
            this.BusinessLayer = bl;
            this.AdministratieInfo = new AdministratieInfo(this, bl.dlMaster.AdministratieInfo);
            this.Settings = new MasterSettings(this, bl.dlMaster.Settings);
            this.Printers = new RenterelPrinter(this, bl.dlMaster.Printers);
        }

		public void Init()
        {
			this.AdministratieInfo.Init();
			this.Settings.Init();
        }

        #endregion

        public int AppVolgNr()
        {
            return this.BusinessLayer.Master.Settings.GetRegistratieData().VolgNr;
        }

		/// <summary>
		/// MAPI wins when enabled. Otherwise SMTP needs a non-empty server, and the port must be
		/// empty or non-zero: server "mail" with port "" gives true, with port "0" gives false.
		/// </summary>
		public bool CheckMailConfig()
		{
			if (Conversions.StringToBool(this.Settings.GetSetting("mail.mapi")))
			{
				return true;
			}
			if (Conversions.StringToBool(Settings.GetSetting("mail.smtp")))
			{
				string server = Settings.GetSetting("mail.server").Trim();
				string port = Settings.GetSetting("mail.port").Trim();
				if (server.Length == 0)
				{
					return false;
				}
				if (port.Length > 0 && Conversions.StringToInt(port) == 0)
				{
					return false;
				}

				return true;
			}
			return false;
		}
    }
}

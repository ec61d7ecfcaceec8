/*
 * Resolves printers from three sources: printers stored in the database, printers installed on the
 * machine, and a built-in PDF entry with WindowsName "renterel:pdf". When a printer is looked up
 * by name, a stored printer takes precedence.
 */
using System.Drawing.Printing;
using Renterel.DataLayer.Tables;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using RenterelPrinterEntity = CommonTypes.Entities.RenterelPrinter;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class RenterelPrinter : RenterelPrinterBase
	{
		public RenterelPrinter(Master blRoot, RenterelPrinterTable table) : base(blRoot, table)
		{
		}

		public RenterelPrinterEntity CreateFromSystem(string printerName)
		{
			// The entity is only built, not saved; both Naam and WindowsName take the installed
			// printer's name.
			RenterelPrinterEntity ap = base.CreateEmptyItem();
			ap.Naam = printerName;
			ap.WindowsName = printerName;
			return ap;
		}

		public RenterelPrinterCollection LoadAll(bool includeSystem)
		{
			RenterelPrinterCollection arpPtrs = new RenterelPrinterCollection();
			Query queryDB = new Query();
			queryDB.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			arpPtrs = Select(queryDB);
			// Installed printers and the PDF entry are added after the stored ones and are not
			// saved.
			if (includeSystem)
			{
				foreach (string printerName in PrinterSettings.InstalledPrinters)
					arpPtrs.Add(CreateFromSystem(printerName));
				RenterelPrinterEntity extra = new RenterelPrinterEntity();
				extra.Naam = "Renterel PDF Printer";
				extra.WindowsName = "renterel:pdf";
				extra.Settings = "";
				arpPtrs.Add(extra);
			}
			return arpPtrs;
		}

		public RenterelPrinterEntity Select(string name, bool includeSystem)
		{
			//first try in the db:
			Query queryDB = new Query();
			queryDB.Clauses.InnerClause.Add(new Clause(ClauseEntity.Naam, name, ClauseMatchType.Equals));
			RenterelPrinterCollection chs = base.Select(queryDB, 1);
			if (chs.Count > 0)
				return chs[0];
			
			if (includeSystem)
			{
				//not found? then it is a system resource:
				foreach (string printerName in PrinterSettings.InstalledPrinters)
					if (printerName == name)
						return CreateFromSystem(printerName);
			}

			//also the new renterel pdf
			if (name == "Renterel PDF Printer")
			{
				// The PDF entry is returned whenever the name matches, even when includeSystem is
				// false.
				RenterelPrinterEntity p = new RenterelPrinterEntity();
				p.Naam = "Renterel PDF Printer";
				p.WindowsName = "renterel:pdf";
				p.Settings = "";
				return p;
			}

			// Null means the name matched no stored printer, no checked installed printer and not
			// the PDF entry.
			return null;
		}

		public RenterelPrinterEntity SelectDefault()
		{
			string printerName = Master.Settings.GetSetting("defaultprinter");

			// Passing false skips installed printers, so only a stored printer or the PDF entry
			// can be the default.
			return Select(printerName, false);
		}

		public string GetPrinterName(TemplateType templateType)
		{
			return Master.Settings.GetSetting("defaultprinter");
		}

		public override bool IsDuplicate(RenterelPrinterEntity item)
		{
			//check if there is already an item with the same properties as the given item:
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Naam, item.Naam, ClauseMatchType.Equals));
			// Excluding the item's own ID lets it keep its name on update. For example, renaming
			// printer 5 to a name held by printer 8 counts as a duplicate.
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, item.ID, ClauseMatchType.NotEqual));
			return (_SelectID(q, 1).Count > 0);
		}
	}
}

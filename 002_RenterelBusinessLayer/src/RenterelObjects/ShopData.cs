/*
 * Turns shop import records (customers and orders in the shop data table) into accounting objects.
 * The selection methods pass a set of status values to DLTable and wrap each returned record as a
 * Prospect or ImportObjectOrder that carries its import status. Prospects are then marked as
 * existing when their number matches a debtor code. ProspectToDebCred and CreateFullOrder each
 * read one record's XML document and build a new debtor or an invoice with lines, looking up
 * debtors, articles and revenue accounts in the Administratie. Status and debtor-code changes are
 * written back through DLTable.
 */
using System;
using System.Xml;
using System.Collections.Specialized;
using System.Data;
using System.Collections.Generic;
using MelriNor.Xml;
using MelriNor.Data;
using CommonTypes;
using MelriNor;
using MelriNor.Log;
using Renterel.DataLayer.Tables;
using CommonTypes.Interfaces;
using CommonTypes.Entities;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class ShopData : ShopDataBase
	{
		public ShopData(Administratie blRoot, Renterel.DataLayer.Tables.ShopDataTable table) : base(blRoot, table) { }

		internal ShopDataCollection SelectBoidByStatus(string table, IntCollection statusToSelect)
		{
			ShopDataCollection coll = DLTable.SelectBoidByStatus(table, statusToSelect);
			return coll;
		}

		public int Count(string table)
		{
			// The status set is left empty, so whatever rows are counted is decided entirely by
			// DLTable.Count for an empty set.
			IntCollection empty = new IntCollection();
			return DLTable.Count(table, empty);
		}

		public int CountChanges(string table)
		{
			// Counts only records whose status is 2 or 1.
			IntCollection statusToSelect = new IntCollection();
			statusToSelect.Add(2);
			statusToSelect.Add(1);
			return DLTable.Count(table, statusToSelect);
		}

		public List<Prospect> GetAllTempCustomers()
		{
			// Selects customer records with status 2 or 0, converts them, and marks which ones
			// already exist as debtors.
			IntCollection statusToSelect = new IntCollection();
			statusToSelect.Add(2);
			statusToSelect.Add(0);

			ShopDataCollection coll = DLTable.xSelect("customers", statusToSelect);
			return ShopDataToProspect( coll );
		}

		public List<ImportObjectOrder> GetAllTempOrders()
		{
			// Same status set as GetAllTempCustomers, but it reads the orders table and returns
			// order wrappers without checking for existing debtors.
			IntCollection statusToSelect = new IntCollection();
			statusToSelect.Add(2);
			statusToSelect.Add(0);

			ShopDataCollection coll = DLTable.xSelect("orders", statusToSelect);
			return ShopDataToCompactOrder( coll );
		}

		protected List<Prospect> ShopDataToProspect(ShopDataCollection sdc)
		{
			List<Prospect> items = new List<Prospect>();
			foreach (CommonTypes.Entities.ShopData shopdata in sdc)
			{
				Prospect customer = new Prospect(shopdata.ID, shopdata);
				// The stored integer status is cast directly to the ImportStatus enum, so the
				// table's status values must match that enum's values.
				customer.Status = (ShopDataWithStatus.ImportStatus)shopdata.Status;
				items.Add(customer);
			}
			// Runs once for the whole list, so the debtor list is fetched a single time rather
			// than once per prospect.
			SetExisting(items);

			return items;
		}

		private void SetExisting(List<Prospect> items)
		{
			DebCredCollection debiteurs = Administratie.DebCred.SelectForPopupDebiteur() as DebCredCollection;
			foreach (Prospect item in items)
			{
				// Existing is true when the prospect's Nummer, parsed as a B36 code, is found
				// among the debtors returned by SelectForPopupDebiteur.
				item.Existing = debiteurs.BinaryFind(new B36(item.Nummer)) != null;
			}
		}

		protected List<ImportObjectOrder> ShopDataToCompactOrder(ShopDataCollection sdc)
		{
			List<ImportObjectOrder> items = new List<ImportObjectOrder>();
			foreach (CommonTypes.Entities.ShopData shopdata in sdc)
			{
				ImportObjectOrder order = new ImportObjectOrder(shopdata.ID, shopdata, shopdata.DebCode);
				order.Status = (ShopDataWithStatus.ImportStatus)shopdata.Status;
				items.Add(order);
			}
			return items;
		}

		internal void SetStatus(int id, ShopDataWithStatus.ImportStatus status)
		{
			// An empty newID is passed when a status change has no new identifier to record.
			SetStatus(id, status, "");
		}

		internal void SetStatus(int id, ShopDataWithStatus.ImportStatus status, string newID)
		{
			DLTable.SetStatus(id, (int)status, newID);
		}

		internal void UpdateOrderDebCode(string cboid, string nieuwCboid)
		{
			DLTable.UpdateOrderDebCode(cboid, nieuwCboid, "orders");
		}

		internal CommonTypes.Entities.DebCred ProspectToDebCred(MelriNor.Xml.Document d)
		{
			// The shop customer id becomes the debtor code, so the new debtor keeps the same
			// number that SetExisting compares against.
			B36 cbo = new B36(d.Root.GetText("cboid"));
			

			CommonTypes.Entities.DebCred nieuwDebiteur = this.Administratie.DebCred.CreateEmptyItem() as CommonTypes.Entities.DebCred;
			nieuwDebiteur.Type = (int)DebCredType.Debiteur;
			nieuwDebiteur.Code = cbo;
			nieuwDebiteur.AdresFactuur = new CommonTypes.Entities.Adres();
			nieuwDebiteur.AdresVerzend =new CommonTypes.Entities.Adres();
			nieuwDebiteur.AdresVestiging = new CommonTypes.Entities.Adres();
			nieuwDebiteur.BTWNummer = d.Root.GetText("cbtwnr");

			// Builds the contact name from first, middle and last name, trimming after each part
			// so that empty parts leave no double spaces. For example, "first", "" and "last" give
			// "first " then "first" then "first last " and finally "first last".
			string medewerker = String.Empty;
			medewerker += d.Root.GetText("cfirstname");
			medewerker = medewerker.Trim();
			medewerker += " ";
			medewerker += d.Root.GetText("cmiddlenam");
			medewerker = medewerker.Trim();
			medewerker += " ";
			medewerker += d.Root.GetText("clastname");
			medewerker += " ";
			medewerker = medewerker.Trim();

			// A company name, when present, is used as the debtor name; otherwise the contact name
			// is used.
			if (d.Root.GetText("ccompname").Trim().Length > 0)
			{
				nieuwDebiteur.Naam = d.Root.GetText("ccompname");
			}
			else
			{
				nieuwDebiteur.Naam = medewerker;
			}
			nieuwDebiteur.RekeningNr = d.Root.GetText("cbanknr");
			nieuwDebiteur.SubType = RekeningkaartSubtype.Binnenland;
			// The search code is derived from the trimmed name chosen above, so it follows the
			// company name whenever one exists.
			nieuwDebiteur.ZoekCode = StringOps.MaakZoekCode(nieuwDebiteur.Naam.Trim());

			nieuwDebiteur.AdresFactuur.Adres = d.Root.GetText("caddress1");
			nieuwDebiteur.AdresFactuur.Fax = d.Root.GetText("cfaxnumber");
			nieuwDebiteur.AdresFactuur.Land = d.Root.GetText("ccountry");
			nieuwDebiteur.AdresFactuur.Mail = d.Root.GetText("cemailaddr");

			if (d.Root.GetText("ccompname").Trim().Length > 0)
			{
				nieuwDebiteur.AdresFactuur.Naam1 = d.Root.GetText("ccompname");
				nieuwDebiteur.AdresFactuur.Naam2 = medewerker;
			}
			else
			{
				nieuwDebiteur.AdresFactuur.Naam1 = medewerker;
			}

			nieuwDebiteur.AdresFactuur.Plaats = d.Root.GetText("ccity");
			nieuwDebiteur.AdresFactuur.Postcode = d.Root.GetText("czipcode");
			nieuwDebiteur.AdresFactuur.Staat = d.Root.GetText("cstate");
			// Falls back to the mobile number when the phone field is empty or whitespace.
			string telefoon = d.Root.GetText("cphonenumb").Trim();
			if (telefoon.Length == 0)
			{
				telefoon = d.Root.GetText("cmobilepho").Trim();
			}
			nieuwDebiteur.AdresFactuur.Tel = telefoon;
			nieuwDebiteur.AdresFactuur.Type = 2;
			// extra1..extra10 as Webshop stored them from the mapped shop fields.
			for (int i = 1; i <= 10; i++)
			{
				// The invariant culture keeps the digits in "extra1".."extra10" independent of the
				// machine's locale. Only nodes that exist are passed to FromDisplayString, so
				// absent extras leave the debtor's fields untouched.
				string extra = "extra" + i.ToString(System.Globalization.CultureInfo.InvariantCulture);
				if (d.Root.SelectSingleNode(extra) != null)
					this.Administratie.DebCred.FromDisplayString(nieuwDebiteur, extra, d.Root.GetText(extra));
			}



			// The delivery address is filled only when a delivery street is given. Without one,
			// AdresVerzend stays an empty Adres.
			if (d.Root.GetText("cdeladdres").Length > 0)
			{
				if (d.Root.GetText("ccompname").Trim().Length > 0)
				{
					nieuwDebiteur.AdresVerzend.Naam1 = d.Root.GetText("ccompname");
					nieuwDebiteur.AdresVerzend.Naam2 = medewerker;
				}
				else
				{
					nieuwDebiteur.AdresVerzend.Naam1 = medewerker;
				}
				nieuwDebiteur.AdresVerzend.Adres = d.Root.GetText("cdeladdres");
				nieuwDebiteur.AdresVerzend.Land = d.Root.GetText("cdelcountr");
				// Delivery names, when the customer gives them, replace the names set above.
				if (d.Root.GetText("cdelname").Trim().Length > 0 || d.Root.GetText("cdelname2").Trim().Length > 0)
				{
					nieuwDebiteur.AdresVerzend.Naam1 = d.Root.GetText("cdelname");
					nieuwDebiteur.AdresVerzend.Naam2 = d.Root.GetText("cdelname2");
				}
				nieuwDebiteur.AdresVerzend.Plaats = d.Root.GetText("cdelcity");
				nieuwDebiteur.AdresVerzend.Postcode = d.Root.GetText("cdelzipcod");
				nieuwDebiteur.AdresVerzend.Staat = d.Root.GetText("cdelstate");
				nieuwDebiteur.AdresVerzend.Type = 2;
			}
			return nieuwDebiteur;
		}

		internal CommonTypes.Entities.Factuur CreateFullOrder(MelriNor.Xml.Document d, CommonTypes.Entities.Rekeningkaart defaultOmzetKaart, B36 debCode)
		{
			// The invoice is created in the active financial year.
			CommonTypes.Entities.Factuur Order = this.Administratie.Facturen.CreateEmptyItem(this.Administratie.Boekjaar.ActiefBoekjaar.Jaar, 2) as CommonTypes.Entities.Factuur;

			// Only the first 10 characters of dorder are parsed as the date, which drops any time
			// part. Substring throws if the text is shorter than 10 characters.
			Order.Datum = new Date(Conversions.FromXmlDate(d.Root.GetText("dorder").Substring(0, 10)));
			Order.Debiteur = this.Administratie.DebCred.SelectDebiteur(debCode) as CommonTypes.Entities.DebCred;

			// When no debtor with debCode is found, a placeholder debtor with code B36(0) is
			// attached so the invoice still has a debtor.
			if (Order.Debiteur == null)
			{
				Order.Debiteur = new CommonTypes.Entities.DebCred();
				Order.Debiteur.Type = (int)DebCredType.Debiteur;
				Order.Debiteur.Code = new B36(0);
			}

			if (Order.Debiteur.AdresVerzend == null)
			{
				Order.Debiteur.AdresVerzend = new CommonTypes.Entities.Adres();
			}
			// These fields are overwritten on the order's Debiteur object from the order document,
			// even when a stored debtor was found.
			Order.Debiteur.AdresVerzend.Adres = d.Root.GetText("cdeladdres");
			Order.Debiteur.AdresVerzend.Land = d.Root.GetText("cdelcountr");
			Order.Debiteur.AdresVerzend.Naam1 = d.Root.GetText("cdelname");
			Order.Debiteur.AdresVerzend.Naam2 = d.Root.GetText("cdelname2");
			Order.Debiteur.AdresVerzend.Plaats = d.Root.GetText("cdelcity");
			Order.Debiteur.AdresVerzend.Postcode = d.Root.GetText("cdelzipcod");
			Order.Debiteur.AdresVerzend.Staat = d.Root.GetText("cdelstate");
			Order.Debiteur.AdresVerzend.Type = 1;

			Order.Doorgeboekt = 0;
			Order.ExtNummer = d.Root.GetInt("iid");

			// Ranks run in a single sequence. The order-number text line gets 1, then the article
			// lines, then the reference line and finally the remark lines.
			int line = 1;

			{
				CommonTypes.Entities.FactuurRegel regel = new CommonTypes.Entities.FactuurRegel();
				regel.Type = 2;
				regel.Omschrijving = "Weborder nummer: " + d.Root.GetText("iid");
				regel.Rank = line++;
				Order.Regels.Add(regel);
			}


			foreach (MelriNor.Xml.Node row in d.Root.SelectNodes("orderlines/orderline"))
			{
				string nummer = row.GetText("cartboid").ToUpper();

				CommonTypes.Entities.FactuurRegel regel = new CommonTypes.Entities.FactuurRegel();
				regel.Rank = line++;
				regel.ArtikelNummer = nummer;
				regel.Aantal = new CommonTypes.Entities.Decimal(row.GetDecimal("nquantity"));
				regel.Omschrijving = row.GetText("cdescshort");
				
				// A known article supplies its own revenue account and VAT code; otherwise the
				// default revenue account passed in is used.
				CommonTypes.Entities.Artikel artikel = this.Administratie.Artikelen.Select(nummer.ToUpper()) as CommonTypes.Entities.Artikel;
				if (artikel != null)
				{
					regel.OmzetKaartNr = artikel.OmzetKaartNr;
					regel.BTWCode = artikel.OmzetKaart.BTWCode;
				}
				else
				{
					regel.OmzetKaartNr = defaultOmzetKaart.Code;
					regel.BTWCode = defaultOmzetKaart.BTWCode;
				}

				this.Administratie.BTWGroep.Select(regel.BTWCode);

				regel.BTWPercentage = row.GetDecimal("nvatrate");

				// PrijsPer is capped at 1. Larger shop values become 1, and a missing, zero or
				// negative value counts as 1.
				regel.PrijsPer = new CommonTypes.Entities.Decimal(row.GetDecimal("npriceqty") > 0 ? Math.Min(decimal.One, row.GetDecimal("npriceqty")) : decimal.One);


				// The shop price is treated as including VAT and as the total for the line.
				CommonTypes.Entities.Decimal prijsIncl = (CommonTypes.Entities.Decimal)new Money(row.GetDecimal("nprice"), d.Root.GetText("ccurcode"));

				regel.KortingBedrag = new Money(row.GetDecimal("ndiscount"), d.Root.GetText("ccurcode")).Round();

				CommonTypes.Entities.Decimal prijsInclKort = prijsIncl - (CommonTypes.Entities.Decimal)regel.KortingBedrag;

				// Both amounts excluding VAT are rounded half away from zero to 2 decimals. With
				// nprice 121, ndiscount 12.10 and nvatrate 21, prijsInclKort is 108.90,
				// prijsExclInclKort is 100.00 and prijsExclKort is 90.00.
				CommonTypes.Entities.Decimal prijsExclInclKort = (CommonTypes.Entities.Decimal)decimal.Round((decimal)(prijsIncl / ((CommonTypes.Entities.Decimal)decimal.One + regel.BTWPercentage / (CommonTypes.Entities.Decimal)100m)), 2, MidpointRounding.AwayFromZero);

				CommonTypes.Entities.Decimal prijsExclKort = (CommonTypes.Entities.Decimal)decimal.Round((decimal)(prijsInclKort / ((CommonTypes.Entities.Decimal)decimal.One + regel.BTWPercentage / (CommonTypes.Entities.Decimal)100m)), 2, MidpointRounding.AwayFromZero);

				// Prices on the line are stored excluding VAT, to match the excluding amounts
				// computed above.
				regel.PrijsIncBTW = false;

				// The unit price is the amount excluding VAT before the discount, times PrijsPer,
				// divided by the quantity. With 100.00, PrijsPer 1 and quantity 2 it gives 50.00; the
				// discount percentage below takes the discount off.
				regel.Prijs = new Money((decimal)((CommonTypes.Entities.Decimal)prijsExclInclKort.Value * regel.PrijsPer / regel.Aantal)).Round();

				regel.Type = (int)FactuurRegelType.Artikel;

				// The percentage is taken of the price before the discount. This guard avoids
				// dividing by zero when that price is zero; the percentage is then left unset.
				if (prijsIncl != (CommonTypes.Entities.Decimal)decimal.Zero)
				{
					// With the example numbers, 12.10 * 100 / 121 gives a discount of 10 percent.
					regel.KortingPercentage = (CommonTypes.Entities.Decimal)(regel.KortingBedrag * (CommonTypes.Entities.Decimal)100m / prijsIncl);
				}
				// A fixed amount would win over the percentage and be taken off each unit again.
				regel.KortingBedrag = null;

				// VAT is the difference between the discounted amounts including and excluding
				// VAT: 108.90 - 90.00 = 18.90 in the example.
				regel.BTWTotaal = new Money((decimal)(prijsInclKort - prijsExclKort));

				Order.Regels.Add(regel);
			}

			// A reference number, when present, is added as a text-only line after the article
			// lines.
			if (d.Root.GetText("crefnr").Length > 0)
			{
				CommonTypes.Entities.FactuurRegel regel = new CommonTypes.Entities.FactuurRegel();
				regel.Type = 2;
				regel.Omschrijving = "Refnr: " + d.Root.GetText("crefnr");
				regel.Rank = line++;
				Order.Regels.Add(regel);
			}

			string opmerking = d.Root.GetText("cremarks").Trim();
			if (opmerking.Length > 0)
			{
				// Splitting on each of '\r' and '\n' separately turns "a\r\nb" into "a", "" and
				// "b", so every remark line, including empty ones, becomes its own text line.
				string[] opmerkingen = opmerking.Split(new char[] { '\r', '\n' });


				foreach (string str in opmerkingen)
				{
					CommonTypes.Entities.FactuurRegel regel = new CommonTypes.Entities.FactuurRegel();
					regel.Type = 2;
					regel.Omschrijving = str;
					regel.Rank = line++;
					Order.Regels.Add(regel);
				}
			}
			return Order;
		}

		internal ShopDataCollection SelectMinimalExisting(MelriNor.Data.StringCollection cboids)
		{
			return DLTable.SelectMinimalExisting(cboids);
		}

		internal Dictionary<int, string> SelectDebUpdates(MelriNor.Data.IntCollection sdIds)
		{
			return DLTable.SelectDebUpdates(sdIds);
		}

		public override bool IsDuplicate(CommonTypes.Entities.ShopData item)
		{
			// Every shop record is reported as not being a duplicate.
			return false;
		}
	}
}

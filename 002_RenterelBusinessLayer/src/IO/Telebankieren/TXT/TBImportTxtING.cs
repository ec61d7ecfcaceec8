/*
 * Turns an ING text export, with comma-separated fields that may be enclosed in quotes, into a
 * BankMutatieCollection. MaakBankMutaties checks the file, skips the first row as a header, and
 * builds one BankMutatie per remaining row through MaakBankMutatie. That method uses ToDate and
 * ToDC for the date and af/bij columns. The collection's Status reports a file error, a successful
 * read or an empty file.
 */
namespace Renterel.BusinessLayer.IO.Telebankieren.TXT
{
    using System;
    using CommonTypes.Entities;
    using Renterel.BusinessLayer.RenterelObjects;
    using MelriNor;
    using CommonTypes;
    using Microsoft.VisualBasic.FileIO;
    using DateTime = System.DateTime;

    public class TBImportTxtING : TBImportTxt
    {
        public TBImportTxtING(Administratie blRoot)
            : base(blRoot)
        {
        }

        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            BankMutatieCollection banken = new BankMutatieCollection();
            // A failed file test returns an empty collection marked FileError without opening the
            // file.
            if (this.TestFile(settings.FileName) == TBImport.FileTestResult.Error)
            {
                banken.Status = BankMutatie.BankMutatiesStatus.FileError;
                return banken;
            }

            using (TextFieldParser reader = new TextFieldParser(settings.FileName))
            {
                reader.SetDelimiters(","); //don't use csv header we've got BOM weird encodig
                reader.HasFieldsEnclosedInQuotes = true;
                bool header = true;
                // PeekChars returns null at end of file, which ends the loop.
                while (reader.PeekChars(1) != null)
                {
                    var fields = reader.ReadFields();
                    // The first row is skipped as the header, and null results from ReadFields add
                    // nothing.
                    if (!header && fields != null)
                    {
                        // Inserting at index 0 reverses the file order, so the last row of the
                        // file ends up first.
                        banken.Insert(0, this.MaakBankMutatie(fields));
                    }
                    header = false;
                }
            }
            if (banken.Count > 0)
            {
                banken.Status = BankMutatie.BankMutatiesStatus.FileRead;
            }
            else
            {
                banken.Status = BankMutatie.BankMutatiesStatus.FileEmpty;
            }
            return banken;
        }

        /// <summary>
        /// The incoming array needs at least nine fields, or the indexing below throws.
        /// </summary>
        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            // 0 Datum;
            // 1 Naam / Omschrijving;
            // 2 Rekening;
            // 3 Tegenrekening;
            // 4 Code;
            // 5 Af Bij;
            // 6 Bedrag;
            // 7 Mutatiesoort;
            // 8 Mededelingen
            BankMutatie banken = new BankMutatie()
            {
                ValutaDatum = this.ToDate(data[0]),
                TgrNaam = data[1],
                Rek = data[2],
                Tgr = data[3],
                TypeCode = data[4],
                Bedrag = Conversions.StringToDecimal(data[6], ','),
                AfBij = this.ToDC(data[5]),
                Type = data[7]
            };
            banken.Description = banken.Description + data[8];
            return banken;
        }

        protected override Date ToDate(string date)
        {
            // The date string must be at least eight characters; yyyyMMdd is rearranged to
            // ddMMyyyy for the dmy conversion.
            String sYear = date.Substring(0, 4); //From Format =  "yyyyMMdd"
            String sMonth = date.Substring(4, 2);
            string sDay = date.Substring(6, 2);
            DateTime? dt = Conversions.StringToDate(sDay + sMonth + sYear, Conversions.DateFormat.dmy);
            if (dt.HasValue)
            {
                return new Date(dt.Value);
            }
            // A value the dmy conversion rejects falls back to the base parsing.
            return base.ToDate(date);
        }

        protected override string ToDC(string data)
        {
            // Matching ignores case, so "Af" gives "af"; anything other than af or bij gives an
            // empty string.
            switch (data.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "AF":
                    return "af";
                case "BIJ":
                    return "bij";
                default:
                    return "";
            }
        }
    }
}

/*
 * Adapts the shared MT940 importer to the Triodos layout: the :25: account loses its tag and
 * leading zeros, and :61: lines are split into value date, signed amount, type and reference.
 */
using System;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.MT940
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: Triodos
    /// </summary>
    public class TBImportMT940Triodos : TBImportMT940
    {
        #region Constructor

        public TBImportMT940Triodos(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        protected override void Process25(string line, BankMutatie bm)
        {
            // With a null bm the account is computed but not stored.
            string rek = line.Substring(4, line.Length - 4);
            if (bm != null)
                bm.Rek = rek.TrimStart("0".ToCharArray());
        }

        protected override void Process61(string line, BankMutatie bm)
        {
            // The optional entry date mmdd after the value date yymmdd is dropped.
            if (char.IsDigit(line[10]))
                line = line.Remove(10, 4);
            string date = line.Substring(4, 6);
            string dc = ToDC(line.Substring(10, 1));
            // The amount runs from index 11 up to the first N, found case-insensitively, so
            // :61:230115C100,00N... gives 100,00, which is negated only when ToDC returns af.
            int nPos = line.IndexOf("N", 11, StringComparison.OrdinalIgnoreCase);
            string bedrag = line.Substring(11, line.Substring(11).Length - line.Substring(nPos).Length);
            // The three characters from the N form the type, from which MaakTypeCode derives the
            // type code; the rest is the reference.
            string type = line.Substring(nPos, 3);
            string kenmerk = line.Substring(nPos + 3);

            bm.ValutaDatum = ToDate(date);
            if (dc == "af")
                bm.Bedrag = -Conversions.StringToDecimal(bedrag, ',');
            else
                bm.Bedrag = Conversions.StringToDecimal(bedrag, ',');
            bm.Type = type;
            bm.TypeCode = MaakTypeCode(bm.Type);
            bm.Kenmerk = kenmerk;
        }

        #endregion //Protected Methods
    }
}

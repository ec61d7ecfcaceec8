/*
 * Reuses the spreadsheet export engine unchanged, but replaces its writer with a CsvDoc for the
 * recorded text cells.
 */
using System;
using System.Windows.Forms;
using Renterel.Printing;
using CommonTypes;
using CommonTypes.Printing;

namespace Renterel.Report
{
    using Jxl = CSharpJExcel.Jxl;

    internal class ReportViewCsv : ReportViewExcel, IDisposable
    {
        public ReportViewCsv(Form owner) : base(owner) { Excel = new CsvDoc(); }
        ~ReportViewCsv() { Dispose(false); }
    }
}

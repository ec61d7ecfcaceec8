/*
 * Extends IReportView with engine setup. InitializeEngine works either from a key, copy count,
 * command list and parent form, or from a printer name. The interface also declares CustomRG over
 * entity data and a template, and GetEngine, which returns an engine for a default file name.
 */
using System.Windows.Forms;
using CommonTypes.Entities;

namespace CommonTypes.Printing
{
    public interface IPrintEngine : IReportView
    {
        bool InitializeEngine(string key, int copies, PrintCmdList commands, Form formParent, bool useDefaults, string defaultFileName);

        bool InitializeEngine(string printerName, Form formParent, string defaultFileName);

        bool CustomRG(string key, BaseEntityCollection data, Template t);

        IPrintEngine GetEngine(string defaultFileName);
    }
}

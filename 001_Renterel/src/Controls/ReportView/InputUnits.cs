namespace Renterel.Controls.ReportView
{
    /// <summary>
    /// How a report's positions are meant: millimetres (graphic output), spreadsheet cells sized
    /// to their content, or absolute text columns and lines (text-mode printers).
    /// </summary>
    public enum InputUnits
    {
        NotSet,
        Milimeters,
        AutoSizeColumn,
        AbsoluteColumn
    }
}

/*
 * Adds settable FileName and Folder properties to IPrintEngine.
 */
namespace CommonTypes.Printing
{
    public interface IAutoPrintEngine : IPrintEngine
    {
        string FileName { get; set; }

        string Folder { get; set; }
    }
}

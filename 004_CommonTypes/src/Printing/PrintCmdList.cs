namespace CommonTypes.Printing
{
    /// <summary>
    /// Recorded print commands for IPrintEngine. Empty for now; a later issue fills it in.
    /// </summary>
    public class PrintCmdList { }
}

#pragma warning disable 1591

namespace Renterel.BusinessLayer.RenterelRepository {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    public delegate void RenameFileCompletedEventHandler(object sender, RenameFileCompletedEventArgs e);
}

#pragma warning restore 1591

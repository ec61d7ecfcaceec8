#pragma warning disable 1591

namespace Renterel.BusinessLayer.RenterelRepository {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    public delegate void SetPermissionsCompletedEventHandler(object sender, SetPermissionsCompletedEventArgs e);
}

#pragma warning restore 1591

#pragma warning disable 1591

namespace Renterel.BusinessLayer.RenterelRepository {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    public delegate void KnockKnockCompletedEventHandler(object sender, KnockKnockCompletedEventArgs e);
}

#pragma warning restore 1591

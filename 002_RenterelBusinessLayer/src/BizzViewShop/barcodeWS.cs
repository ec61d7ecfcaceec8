using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Renterel.BusinessLayer.BizzViewShop
{
  [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.5483")]
  public delegate void AuthenticateCompletedEventHandler(object sender, AuthenticateCompletedEventArgs e);
  [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.5483")]
  public delegate void ClearShopCompletedEventHandler(object sender, ClearShopCompletedEventArgs e);
  [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.5483")]
  public delegate void EchoStringCompletedEventHandler(object sender, EchoStringCompletedEventArgs e);
  [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.5483")]
  public delegate void GetStructureCompletedEventHandler(object sender, GetStructureCompletedEventArgs e);
  [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.5483")]
  public delegate void PostDataCompletedEventHandler(object sender, PostDataCompletedEventArgs e);
  [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.5483")]
  public delegate void RetrieveDataCompletedEventHandler(object sender, RetrieveDataCompletedEventArgs e);
  [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.5483")]
  public delegate void SendMailCompletedEventHandler(object sender, SendMailCompletedEventArgs e);
}

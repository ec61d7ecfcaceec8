/*
 * Values are partly explicit: Contantbon 2, Factuur 4, Rapport 6, Order 9, Email 32 and None 999.
 */
namespace CommonTypes
{
  public enum TemplateType
    {
        Anders,
        Artikelen,
        Contantbon,
        Factuur = 4,
        Rekeningkaart,
        Rapport,
        Rekeningschema = 8,
        Order,
        DebCred = 12,
        FactuurOverzicht = 31,
        Email,
        None = 999   
  }
}

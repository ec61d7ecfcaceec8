/*
 * Wraps shop data as a prospect, taking Nummer from CBoID when one is set and answering
 * "nieuwnummer" itself before passing other keys to the base lookup.
 */
namespace CommonTypes.Entities
{
  public class Prospect : ShopDataWithStatus
  {
    public B36 NieuwNummer;

    public Prospect(int id, ShopData shopData)
      : base(id)
    {
      ShopData = shopData;
      if (shopData.CBoID != null)
        Nummer = shopData.CBoID.ToString();
    }

    public override object this[string entityName]
    {
      get
      {
        if (entityName == "nieuwnummer")
          return NieuwNummer;
        return base[entityName];
      }
    }
  }
}

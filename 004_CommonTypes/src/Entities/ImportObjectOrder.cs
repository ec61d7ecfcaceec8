/*
 * Ties an id to shop data and keeps debCode as its Nummer.
 */
namespace CommonTypes.Entities
{
  public class ImportObjectOrder : ShopDataWithStatus
  {
    public ImportObjectOrder(int id, ShopData shopData, string debCode)
      : base(id)
    {
      ShopData = shopData;
      Nummer = debCode;
    }
  }
}

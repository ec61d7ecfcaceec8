/*
 * Base for imported shop entries, holding ShopData with an ImportStatus, a Nummer and an Existing
 * flag; its string lookup forwards to ShopData and gives null when none is attached.
 */
namespace CommonTypes.Entities
{
  public abstract class ShopDataWithStatus : BaseEntity
  {
    public ShopData ShopData;
    public enum ImportStatus { None, Goedgekeurd, Afgekeurd, Merge }
    public ImportStatus Status;
    public string Nummer;
    public bool Existing;

    protected ShopDataWithStatus(int id) : base(id)
    {}

    public override object this[string entityName]
    {
      get
      {
        if (ShopData != null)
          return ShopData[entityName];
        return null;
      }
    }
  }
}

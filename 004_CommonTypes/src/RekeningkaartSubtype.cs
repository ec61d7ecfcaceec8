/*
 * Three subtypes numbered 0 to 2; Binnenland is the default.
 */
namespace CommonTypes
{
  public enum RekeningkaartSubtype
    {
      Binnenland,
      BinnenEU,
      BuitenEU
  }
}

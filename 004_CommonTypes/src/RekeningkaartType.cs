/*
 * Values are explicit and sparse, for example Inkoop 7 and Openingsbalans 99, so casting an int
 * gives a named member only at these exact numbers.
 */
namespace CommonTypes
{
  public enum RekeningkaartType
  {
      Grootboek = 0,
      KBG = 1,
      Debiteur = 2,
      Crediteur = 3,
      Inkoop = 7,
      Verkoop = 8,
      BTW = 9,
      InkoopSplitsing = 67,
      VerkoopSplitsing = 68,
      Overboek = 98,
      Openingsbalans = 99,
      Mutatieverslag = 100
  }
}

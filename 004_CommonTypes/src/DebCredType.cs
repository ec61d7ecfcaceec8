/*
 * Both is 0, so default(DebCredType) is Both and not Debiteur.
 */
namespace CommonTypes
{
  public enum DebCredType
  {
      Both,
      Debiteur,
      Crediteur
  }
}

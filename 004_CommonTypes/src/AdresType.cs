namespace CommonTypes
{
  /// <summary>
  /// Kind of an adres row (adres.type): 1 for an invoice address, 2 for a debcred address.
  /// </summary>
  public enum AdresType
  {
      Factuur = 1,
      Vestiging = 2,
      Debiteur,
      Crediteur
  }
}

namespace CommonTypes.Entities
{
  /// <summary>
  /// Values of RapportLink.Type: a link to another report or to a single ledger account.
  /// </summary>
  public static class RapportLinkType
  {
      public const int Rapport = 0;
      public const int Kaart = 1;
  }
}

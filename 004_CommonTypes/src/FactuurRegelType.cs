namespace CommonTypes
{
  /// <summary>
  /// Kind of invoice line, stored as an int in FactuurRegel.Type.
  /// </summary>
  public enum FactuurRegelType
  {
      Artikel = 0,
      Begin_van_sectie = 1,
      Regel = 2
  }
}

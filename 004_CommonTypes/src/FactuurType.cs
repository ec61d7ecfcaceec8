namespace CommonTypes
{
  /// <summary>
  /// Values of factuur.type (an int column: 1=factuur, 2=order, 3=contantbon), and 4 for an
  /// inkoopfactuur.
  /// </summary>
  public static class FactuurType
  {
      public const int Normal = 1;
      public const int Order = 2;
      public const int Contantbon = 3;
      public const int Inkoop = 4;
  }
}

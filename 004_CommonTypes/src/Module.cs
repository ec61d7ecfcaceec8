namespace CommonTypes
{
  /// <summary>
  /// Module numbers for Registratie.HasModule: module n is bit 2n+1 of the serial number, so
  /// Kantoor (the office platform) is bit value 2.
  /// </summary>
  public static class Module
  {
      public const int Kantoor = 0;
      public const int Telebankieren = 1;
      public const int Webwinkel = 2;
  }
}

/*
 * Undefined (0) is the default; Centimeter is 1 and Inch is 2.
 */
namespace CommonTypes
{
  public enum SizeUnit {
      Undefined = 0,
      Centimeter = 1,
      Inch = 2
  };
}

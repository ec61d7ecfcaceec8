/*
 * Flags enum for text output: None is 0 and Wrap is 1.
 */
using System;

namespace CommonTypes.Printing
{
  [Flags()]
  public enum TextFormatFlags
  {
    None = 0,
    Wrap = 1
  }
}

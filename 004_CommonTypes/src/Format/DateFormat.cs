/*
 * Two date orders: dmy (0, the default) and mdy.
 */
using CommonTypes.Feedback;
using System.Windows.Forms;

namespace CommonTypes.Format
{
  public enum DateFormat
  {
    dmy,
    mdy
  }
}

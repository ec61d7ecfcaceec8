/*
 * Validation outcomes numbered from Undefined (0, the default) to Failed (4).
 */
using CommonTypes.Feedback;

namespace CommonTypes.Validation
{
  public enum ValidationResultType
  {
    Undefined,
    OK,
    Warning,
    ConfirmationRequired,
    Failed
  }
}

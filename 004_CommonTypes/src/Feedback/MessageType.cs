/*
 * Message kinds numbered from Error (0) to Permission (6) in declared order.
 */
using System;

namespace CommonTypes.Feedback
{
  public enum MessageType
  {
      Error,
      Warning,
      Info,
      ConfirmationRequired,
      Progress,
      Title,
      Permission
  }
}

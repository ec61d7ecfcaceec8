/*
 * Send outcome: Success (0, the default), Error, Cancelled or Aborted.
 */
namespace CommonTypes
{
  public enum SendResult
  {
    Success,
    Error,
    Cancelled,
    Aborted
  }
}

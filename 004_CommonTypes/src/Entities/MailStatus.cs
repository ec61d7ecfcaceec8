/*
 * Carries a SendResult and an optional message, which the one-argument constructor sets to an
 * empty string.
 */
namespace CommonTypes.Entities
{
  public class MailStatus
  {

    public SendResult SendResult;

    public MailStatus(SendResult sendResult)
      : this(sendResult, "")
    { }

    public string Message = "";

    public MailStatus(SendResult sendResult, string message)
    {
      SendResult = sendResult;
      Message = message;
    }
  }
}

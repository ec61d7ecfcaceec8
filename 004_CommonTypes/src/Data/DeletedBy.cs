/*
 * Deletion marker: Nobody (0, the default), User, or System.
 */
namespace CommonTypes.Data
{
  public enum DeletedBy
    {
      Nobody,
      User,
      System,
  }
}

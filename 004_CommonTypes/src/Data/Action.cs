/*
 * Reload is 0, and the lowercase none sits at 4, between Delete and Undelete.
 */
namespace CommonTypes.Data
{
  public enum Action
    {
      Reload,
      Insert,
      Update,
      Delete,
      none,
      Undelete
  }
}

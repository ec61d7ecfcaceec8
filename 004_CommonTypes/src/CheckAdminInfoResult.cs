/*
 * OK (0, the default) or one of seven other states such as NotFound or NoAccess.
 */
namespace CommonTypes
{
  public enum CheckAdminInfoResult
  {
    OK,
    NotFound,
    FileLocked,
    NoRenterel,
    NoDB,
    NoAccess,
    ReadOnly,
    NoServer
  }
}

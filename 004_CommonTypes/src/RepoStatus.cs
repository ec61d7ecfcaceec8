/*
 * Online (0) is the default, followed by Offline and Disabled.
 */
namespace CommonTypes
{
  public enum RepoStatus
  {
    Online,
    Offline,
    Disabled
  }
}

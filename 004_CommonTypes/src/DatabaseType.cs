/*
 * Anders is 0 and SQLServer is 1; SQLite is pinned to 3, so no member has the value 2.
 */
namespace CommonTypes
{
  public enum DatabaseType
  {
    Anders,
    SQLServer,
    SQLite = 3
  }
}

/*
 * Sorts MutatieCollection results into hits, resolvable and unresolvable sets, each starting empty
 * instead of null.
 */
namespace CommonTypes.Entities
{
  public class MutatieHierarchyCheckResult
  {
    public MutatieCollection Hits = new MutatieCollection();
    public MutatieCollection Resolvable = new MutatieCollection();
    public MutatieCollection Unresolvable = new MutatieCollection();

    public MutatieHierarchyCheckResult()
    { }
  }
}

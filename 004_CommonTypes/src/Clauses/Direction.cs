/*
 * Ordering direction: Ascending (0, the default), Descending, or None.
 */
namespace CommonTypes.Clauses
{
    public enum Direction
    {
        Ascending,
        Descending,
        None
    }
}

/*
 * Merge modes Replace (0, the default), AddOnly and Merge.
 */
namespace CommonTypes
{
  public enum MergeMode {
    Replace,
    AddOnly,
    Merge
  }
}

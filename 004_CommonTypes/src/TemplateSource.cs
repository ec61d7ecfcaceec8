/*
 * None is 9999 and All is 0, so default(TemplateSource) is All.
 */
namespace CommonTypes
{
  public enum TemplateSource
    {
        None = 9999,
        All = 0,
        File = 1,
        MasterDB = 2,
        AdminDB = 3,
        Repo = 4
    }
}

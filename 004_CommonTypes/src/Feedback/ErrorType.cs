/*
 * Error categories General (0, the default), Permission, Validation and Fatal.
 */
namespace CommonTypes.Feedback
{
    public enum ErrorType
    {
        General,
        Permission,
        Validation,
        Fatal
    }
}

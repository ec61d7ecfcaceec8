/*
 * Command mode handed to search commands; Normal is its only value.
 */
namespace Renterel.DataLayer
{
    public enum Mode
    {
        Normal
    }
}

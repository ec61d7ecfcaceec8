/*
 * Overboeking is pinned to 4, so FactuurSplitsing is 5 and no member has the value 3.
 */
namespace CommonTypes
{
    public enum MutatieType
    {
        Anders,
        Factuur,
        Betaling,
        Overboeking = 4,
        FactuurSplitsing
    }
}

/*
 * Status values Anders (0, the default), Onbetaald, Deelsbetaald and Betaald, numbered 0 to 3.
 */
namespace CommonTypes
{
    public enum MutatieStatus
    {
        Anders,
        Onbetaald,
        Deelsbetaald,
        Betaald
    }
}

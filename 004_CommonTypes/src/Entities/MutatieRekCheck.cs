/*
 * Holds a RekCode, Boekjaar, BoekNr and Datum with no logic of its own.
 */
namespace CommonTypes.Entities
{
  public class MutatieRekCheck
  {
    public B36 RekCode;
    public int Boekjaar;
    public int BoekNr;
    public Date Datum;

    public MutatieRekCheck()
    { }
  }
}

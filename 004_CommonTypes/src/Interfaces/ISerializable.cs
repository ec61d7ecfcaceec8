/*
 * String-based Serialize and Deserialize pair, separate from
 * System.Runtime.Serialization.ISerializable.
 */
namespace CommonTypes.Interfaces
{
  public interface ISerializable
  {
    string Serialize();

    void Deserialize(string data);
  }
}

/*
 * Chooses how YamlParser.SerializeDefault treats an already existing file.
 */
namespace DalneVel.Tools.Cassandra.Database.IO
{
  public enum OverwriteBehaviour
  {
    Skip,
    Overwrite,
    Append
  }
}

namespace DalneVel.Tools.Cassandra.Database
{
  /// <summary>
  /// Both paths are relative, so they resolve against the current working directory.
  /// </summary>
  internal static class Util
  {
    /// <summary>
    /// The file path to the database config file.
    /// </summary>
    public const string PATH_DB_CONFIG = "db.yaml";

    /// <summary>
    /// The file path to the settings config file.
    /// </summary>
    public const string PATH_SETTINGS = "settings.yaml";
  }
}

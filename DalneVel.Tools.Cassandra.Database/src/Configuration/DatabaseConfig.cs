using System;
using System.ComponentModel;

namespace DalneVel.Tools.Cassandra.Database.Configuration
{
  /// <summary>
  /// Configuration of the database connection.
  /// </summary>
  public sealed class DatabaseConfig
  {
    /// <summary>
    /// Each DisplayName is the key in db.yaml. Renaming one makes existing files fall back to the
    /// default for that key.
    /// </summary>
    [DisplayName("endpoint.ip")]
    [DefaultValue("localhost")]
    [Description("IP address of the cassandra server.")]
    public string IP { get; set; }

    [DisplayName("endpoint.port")]
    [DefaultValue(9042)]
    [Description("Port number of the cassandra server.")]
    public int Port { get; set; }

    [DisplayName("credentials.username")]
    [DefaultValue("cassandra")]
    [Description("Username of the cassandra user.")]
    public string Username { get; set; }

    /// <summary>
    /// The password is kept as plain quoted text in the file.
    /// </summary>
    [DisplayName("credentials.password")]
    [DefaultValue("cassandra")]
    [Description("Password of the cassandra user.")]
    public string Password { get; set; }

    [DisplayName("keyspace.name")]
    [DefaultValue("RENNENEX")]
    [Description("Name of the keyspace.")]
    public string KeySpace { get; set; }

    #region Singleton

    /// <summary>
    /// The singleton instance of the class.
    /// </summary>
    public static DatabaseConfig Instance => LazyInstance.Value;

    /// <summary>
    /// The lazy singleton instance of the class.
    /// </summary>
    static readonly Lazy<DatabaseConfig> LazyInstance = new Lazy<DatabaseConfig>(() =>
      IO.YamlParser.Deserialize<DatabaseConfig>(Util.PATH_DB_CONFIG));
    #endregion

    /// <summary>
    /// Stringify the configuration.
    /// </summary>
    public override string ToString()
    {
      // With defaults this gives "RENNENEX @ localhost:9042".
      return $"{KeySpace} @ {IP}:{Port}";
    }
  }
}

/*
 * Holds the tool's tuning, deletion-range and logging settings, loaded once from the settings YAML
 * file by YamlParser on the first read of Instance. Each property's DisplayName is its key in that
 * file, its DefaultValue is used when the key is missing, and its Description is written as a
 * comment line above the entry when the file is serialized.
 */
using System;
using System.ComponentModel;

namespace DalneVel.Tools.Cassandra.Database.Configuration
{
  public sealed class Settings
  {
    /// <summary>
    /// Key "queue.buffer.size"; with no entry in the file this reads as 500.
    /// </summary>
    [DisplayName("queue.buffer.size")]
    [DefaultValue(500)]
    [Description("Maximum number of read items buffered in memory. Lower this value to throttle.")]
    public int QueueBufferSize { get; set; }

    [DisplayName("queue.max.concurrent.queries")]
    [DefaultValue(10)]
    [Description("Maximum number of concurrent queries in flight. Lower this value to throttle.")]
    public int QueueMaxConcurrentQueries { get; set; }

    /// <summary>
    /// The YAML file stores this as "token.range.divider: 100" when written with defaults.
    /// </summary>
    [DisplayName("token.range.divider")]
    [DefaultValue(100)]
    [Description("Number of token ranges the ring will be split into.")]
    public int TokenRangeDivider { get; set; }

    /// <summary>
    /// The default of 20000 ms is 20 seconds.
    /// </summary>
    [DisplayName("query.timeout.ms")]
    [DefaultValue(20000)]
    [Description("Timeout value of all queries in milliseconds. Use -1 for an infinite timeout.")]
    public int QueryTimeoutMS { get; set; }

    /// <summary>
    /// The default of 12000 ms is 12 seconds.
    /// </summary>
    [DisplayName("socket.read.timeout.ms")]
    [DefaultValue(12000)]
    [Description("Timeout value of low level socket reads in milliseconds. Use 0 for an infinite timeout.")]
    public int SocketReadTimeoutMS { get; set; }

    /// <summary>
    /// YamlParser splits each line at its first colon, so "delete.start.time: 01/01/0001 00:00:00"
    /// keeps the time's colons in the value.
    /// </summary>
    [DisplayName("delete.start.time")]
    [DefaultValue("01/01/0001 00:00:00")]
    [Description("Start time (UTC) of the time range of which all rows will be deleted. [dd/MM/yyyy hh:mm:ss]")]
    public DateTime DeleteStartTime { get; set; }

    /// <summary>
    /// Same key and value handling as DeleteStartTime, with the same default text.
    /// </summary>
    [DisplayName("delete.end.time")]
    [DefaultValue("01/01/0001 00:00:00")]
    [Description("End time (UTC) of the time range of which all rows will be deleted. [dd/MM/yyyy hh:mm:ss]")]
    public DateTime DeleteEndTime { get; set; }

    /// <summary>
    /// Kept as plain text; strings are written to the file in single quotes, e.g. 'INFO'.
    /// </summary>
    [DisplayName("logging.level.console")]
    [DefaultValue("INFO")]
    [Description("Minimum log level of the console output. Possibilities: TRACE/DEBUG/INFO/WARN/ERROR/FATAL")]
    public string LogLevelConsole { get; set; }

    [DisplayName("logging.level.file")]
    [DefaultValue("DEBUG")]
    [Description("Minimum log level of the file output. Possibilities: TRACE/DEBUG/INFO/WARN/ERROR/FATAL")]
    public string LogLevelFile { get; set; }

    #region Singleton

    /// <summary>
    /// The singleton instance of the class.
    /// </summary>
    public static Settings Instance => LazyInstance.Value;

    /// <summary>
    /// The lazy singleton instance of the class.
    /// </summary>
    static readonly Lazy<Settings> LazyInstance = new Lazy<Settings>(() =>
      IO.YamlParser.Deserialize<Settings>(Util.PATH_SETTINGS));
    #endregion
  }
}

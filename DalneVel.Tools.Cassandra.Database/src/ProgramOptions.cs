using CommandLine;

namespace DalneVel.Tools.Cassandra.Database
{
    /// <summary>
    /// Program options
    /// </summary>
    public class ProgramOptions
    {
    }

    /// <summary>
    /// Options for generating configuration files
    /// </summary>
    [Verb("generate")]
    public class GenerateOptions : ProgramOptions
    {
        [Option('c', "config", Required = false, Default = false, HelpText = "Generate configuration yaml files")]
        public bool Config { get; set; }
    }

    /// <summary>
    /// Options for cleaning specific time intervals
    /// </summary>
    [Verb("clean")]
    public class CleanOptions : ProgramOptions
    {
        /// <summary>
        /// With neither clean flag set the clean verb only connects and exits.
        /// </summary>
        [Option('l', "large-partition", Required = false, Default = false, HelpText = "Clean the '-1_-1_-1_-1' partition")]
        public bool LargePartition { get; set; }

        [Option('s', "small-partition", Required = false, Default = false, HelpText = "Clean all partitions except the '-1_-1_-1_-1' partition")]
        public bool SmallPartition { get; set; }
    }
}

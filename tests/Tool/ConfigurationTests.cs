/*
 * Checks that YamlParser writes default YAML files for Settings and DatabaseConfig, with each
 * property's DefaultValueAttribute as the expected value, and reads them back to those defaults.
 * It also checks that OverwriteBehaviour.Skip leaves an existing file as it is, while Append
 * restores removed keys and keeps edited values.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using DalneVel.Tools.Cassandra.Database.Configuration;
using DalneVel.Tools.Cassandra.Database.IO;
using Xunit;

namespace Tests.Tool
{
    public class ConfigurationTests
    {
        private static string NewPath() => Path.Combine(Path.GetTempPath(), "cfg-" + Guid.NewGuid().ToString("N") + ".yaml");

        private static void AssertDefaults<T>(T instance)
        {
            foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Every public instance property must carry a DefaultValueAttribute, or the Value
                // lookup fails.
                var expected = ((DefaultValueAttribute)Attribute.GetCustomAttribute(property, typeof(DefaultValueAttribute))).Value;
                // DateTime defaults are stored as strings in Ext.DateTimeFormat, so they are
                // parsed before comparing.
                if (property.PropertyType == typeof(DateTime)) expected = DateTime.ParseExact((string)expected, Ext.DateTimeFormat, null);
                Assert.Equal(expected, property.GetValue(instance));
            }
        }

        [Fact]
        public void Default_files_are_written_whole_and_read_back_as_the_defaults()
        {
            var settingsPath = NewPath();
            var databasePath = NewPath();
            YamlParser.SerializeDefault<Settings>(settingsPath, OverwriteBehaviour.Append);
            YamlParser.SerializeDefault<DatabaseConfig>(databasePath, OverwriteBehaviour.Append);

            AssertDefaults(YamlParser.Deserialize<Settings>(settingsPath));
            AssertDefaults(YamlParser.Deserialize<DatabaseConfig>(databasePath));
            var text = File.ReadAllText(databasePath);
            // Each entry is a comment line, then the key with a quoted string value, then a blank
            // line; the last entry ends without one.
            Assert.StartsWith("# IP address of the cassandra server." + Environment.NewLine + "endpoint.ip: 'localhost'" + Environment.NewLine + Environment.NewLine, text);
            Assert.EndsWith("# Name of the keyspace." + Environment.NewLine + "keyspace.name: 'RENNENEX'" + Environment.NewLine, text);
        }

        [Fact]
        public void Appending_keeps_edited_values_and_restores_removed_keys()
        {
            var path = NewPath();
            YamlParser.SerializeDefault<DatabaseConfig>(path, OverwriteBehaviour.Append);
            // This simulates a user edit: the port line goes and the keyspace name changes.
            var lines = File.ReadAllLines(path)
                .Where(line => !line.StartsWith("endpoint.port"))
                .Select(line => line.StartsWith("keyspace.name") ? "keyspace.name: 'MINE'" : line);
            File.WriteAllLines(path, lines);

            YamlParser.SerializeDefault<DatabaseConfig>(path, OverwriteBehaviour.Skip);
            // Skip leaves the edited file as it is, so the port stays missing.
            Assert.DoesNotContain("endpoint.port", File.ReadAllText(path));
            YamlParser.SerializeDefault<DatabaseConfig>(path, OverwriteBehaviour.Append);

            var config = YamlParser.Deserialize<DatabaseConfig>(path);
            Assert.Equal("MINE", config.KeySpace);
            Assert.Equal(9042, config.Port);
            // Append puts the removed key back with its comment and default, and keeps the edited
            // keyspace name.
            Assert.Contains("# Port number of the cassandra server." + Environment.NewLine + "endpoint.port: 9042", File.ReadAllText(path));
        }
    }
}

/*
 * Checks two value behaviours of the logging library with xUnit. First, LogLevel sorts by its
 * numeric level, with Off lowest; == accepts null on either side, but > throws on null. A Json.NET
 * round trip gives back a distinct object that is equal to the original. Second, a
 * LoggerConfiguration rebuilt through its ISerializable members equals the original until a rule
 * is added to it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using BelvaZo;
using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil;
using Newtonsoft.Json;
using Xunit;

namespace Tests.BelvaZo
{
    public class LevelAndSerializationTests
    {
        [Fact]
        public void Levels_order_by_value_and_survive_json()
        {
            var ordered = new[] { LogLevel.Fatal, LogLevel.Trace, LogLevel.Off, LogLevel.Warn, LogLevel.Error, LogLevel.Info, LogLevel.Debug }.OrderBy(level => level).ToArray();
            // ToString gives a name padded to five characters for every level but Off, so "INFO "
            // and "WARN " keep a trailing space.
            Assert.Equal(new[] { "Off", "TRACE", "DEBUG", "INFO ", "WARN ", "ERROR", "FATAL" }, ordered.Select(level => level.ToString()));
            Assert.True(LogLevel.Warn > LogLevel.Info && LogLevel.Off < LogLevel.Trace && LogLevel.Error >= LogLevel.Error);
            Assert.True((LogLevel)null == null && LogLevel.Info != null);
            Assert.Throws<ArgumentNullException>(() => LogLevel.Info > null);

            var json = JsonConvert.SerializeObject(LogLevel.Warn);
            var read = JsonConvert.DeserializeObject<LogLevel>(json);
            Assert.Equal("{\"Name\":\"WARN \",\"Level\":4}", json);
            // Deserializing builds a new object, so the next line shows that ==, Equals and
            // GetHashCode compare by value, not by reference.
            Assert.NotSame(LogLevel.Warn, read);
            Assert.True(read == LogLevel.Warn && read.Equals(LogLevel.Warn) && read.GetHashCode() == LogLevel.Warn.GetHashCode());
        }

        [Fact]
        public void Configuration_round_trips_through_its_serialization_members()
        {
            var provider = new ConsoleLoggerProvider();
            var configuration = LoggerConfiguration.Create();
            configuration.AddRules(new[]
            {
                LoggerConfigRule.Create(LogLevel.Info, LoggerCategories.Monitor, true, false, provider),
                LoggerConfigRule.Create(LogLevel.Error, LoggerCategories.Tools.Database, false, true, provider)
            });

            var info = new SerializationInfo(typeof(LoggerConfiguration), new FormatterConverter());
            ((ISerializable)configuration).GetObjectData(info, new StreamingContext());
            // The (SerializationInfo, StreamingContext) constructor is non-public, so it is found
            // and invoked through reflection.
            var copy = (LoggerConfiguration)typeof(LoggerConfiguration)
                .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(SerializationInfo), typeof(StreamingContext) })
                .Invoke(new object[] { info, new StreamingContext() });

            Assert.Equal(configuration, copy);
            Assert.Equal(new[] { LoggerCategories.Tools.Database }, copy.GetRules(LoggerCategories.Tools.Database).Select(rule => rule.Category));
            // The Error rule on Tools.Database was created without sub-levels, so its child
            // Cassandra gets no rules.
            Assert.Empty(copy.GetRules(LoggerCategories.Tools.Database.Cassandra));
            configuration.AddRule(LoggerConfigRule.Create(LogLevel.Info, LoggerCategories.Spectrum, true, false, provider));
            Assert.NotEqual(configuration, copy);
        }
    }
}

/*
 * Defines a fixed set of log severities as shared instances that compare, hash and order by their
 * integer Level alone. A copy rebuilt by Json.NET is therefore equal to the static instance with
 * the same Level. Off sits at 0 below Trace at 1, and Fatal is highest at 6. The equality
 * operators accept nulls, while the ordering operators and CompareTo throw on a null operand.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BelvaZo
{
    [Serializable]
    public sealed class LogLevel : IEquatable<LogLevel>, IComparable
    {
        /// <summary>
        /// Json.NET builds instances from Name and Level through this constructor, so a
        /// deserialized level is a new object and has to be matched by Level rather than by
        /// reference.
        /// </summary>
        [JsonConstructor]
        private LogLevel(string name, int level)
        {
            Name = name;
            Level = level;
        }

        private LogLevel()
        {
        }

        public static LogLevel Trace { get; } = new LogLevel("TRACE", 1);
        public static LogLevel Debug { get; } = new LogLevel("DEBUG", 2);
        /// <summary>
        /// Info and Warn keep a trailing space so their names are five characters like TRACE,
        /// DEBUG, ERROR and FATAL; ToString returns the name exactly as stored.
        /// </summary>
        public static LogLevel Info { get; } = new LogLevel("INFO ", 3);
        public static LogLevel Warn { get; } = new LogLevel("WARN ", 4);
        public static LogLevel Error { get; } = new LogLevel("ERROR", 5);
        public static LogLevel Fatal { get; } = new LogLevel("FATAL", 6);
        public static LogLevel Off { get; } = new LogLevel("Off", 0);

        /// <summary>
        /// Off is left out, so the list holds only the six levels that record messages, in
        /// ascending Level order.
        /// </summary>
        public static IEnumerable<LogLevel> AllLogLevels { get; } = new List<LogLevel>
                                                                    {
                                                                        Trace,
                                                                        Debug,
                                                                        Info,
                                                                        Warn,
                                                                        Error,
                                                                        Fatal
                                                                    };

        public string Name { get; }
        public int Level { get; }

        /// <summary>
        /// MinLevel and MaxLevel span Trace to Fatal, the same range as AllLogLevels; Off lies
        /// below it.
        /// </summary>
        internal static LogLevel MinLevel => Trace;
        internal static LogLevel MaxLevel => Fatal;

        /// <summary>
        /// Two nulls are equal and a null never equals an instance. Otherwise only Level is
        /// compared, so two instances with different names but the same Level are equal.
        /// </summary>
        public static bool operator ==(LogLevel level1,
                                       LogLevel level2)
        {
            if (level1 is null) return level2 is null;
            if (level2 is null) return false;

            return level1.Level == level2.Level;
        }

        public static bool operator !=(LogLevel level1,
                                       LogLevel level2)
        {
            if (level1 is null) return level2 is not null;
            if (level2 is null) return true;

            return level1.Level != level2.Level;
        }

        /// <summary>
        /// Each ordering operator throws ArgumentNullException for a null operand and otherwise
        /// compares Level.
        /// </summary>
        public static bool operator >(LogLevel level1,
                                      LogLevel level2)
        {
            if (level1 == null) throw new ArgumentNullException(nameof(level1));
            if (level2 == null) throw new ArgumentNullException(nameof(level2));

            return level1.Level > level2.Level;
        }

        public static bool operator >=(LogLevel level1,
                                       LogLevel level2)
        {
            if (level1 == null) throw new ArgumentNullException(nameof(level1));
            if (level2 == null) throw new ArgumentNullException(nameof(level2));

            return level1.Level >= level2.Level;
        }

        public static bool operator <(LogLevel level1,
                                      LogLevel level2)
        {
            if (level1 == null) throw new ArgumentNullException(nameof(level1));
            if (level2 == null) throw new ArgumentNullException(nameof(level2));

            return level1.Level < level2.Level;
        }

        public static bool operator <=(LogLevel level1,
                                       LogLevel level2)
        {
            if (level1 == null) throw new ArgumentNullException(nameof(level1));
            if (level2 == null) throw new ArgumentNullException(nameof(level2));

            return level1.Level <= level2.Level;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            return Equals((LogLevel)obj);
        }

        /// <summary>
        /// Hashing on Level alone agrees with Equals, which also looks only at Level.
        /// </summary>
        public override int GetHashCode() => Level;

        public bool Equals(LogLevel other)
        {
            if (other is null) return false;

            return Level == other.Level;
        }

        /// <summary>
        /// Returns the difference of the two levels, for example Warn against Debug gives 4 - 2 =
        /// 2. A non-LogLevel argument makes the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is null) throw new ArgumentNullException(nameof(obj));

            var otherLevel = (LogLevel)obj;

            return Level - otherLevel.Level;
        }

        public override string ToString() => Name;
    }
}

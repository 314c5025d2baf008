// Stand-in for the Cassandra server's storage: a table is "<table>.tsv" in the keyspace's folder.
// Its first line names the columns with their types (text, timestamp, uuid), tab-separated, the
// first column being the partition key; every further line is one row.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Cassandra
{
    internal static class TableStore
    {
        private const string TimestampFormat = "yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>
        /// One lock a table file, so concurrent deletes each read and rewrite it whole.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> Locks = new ConcurrentDictionary<string, object>();

        public static void Check(string keyspaceDirectory, CqlStatement statement) => Execute(keyspaceDirectory, statement, null);

        /// <summary>
        /// Runs the statement; with no values given it only checks the table and columns.
        /// </summary>
        public static RowSet Execute(string keyspaceDirectory, CqlStatement statement, object[] values)
        {
            var path = Path.Combine(keyspaceDirectory, statement.Table + ".tsv");
            lock (Locks.GetOrAdd(path, _ => new object()))
            {
                // An unknown table, or an unknown column further down, throws
                // InvalidOperationException here, where the driver throws InvalidQueryException.
                if (!File.Exists(path)) throw new InvalidOperationException($"Unknown table '{statement.Table}'");
                var lines = File.ReadAllLines(path).Where(line => line.Length > 0).ToList();
                var columns = lines[0].Split('\t').Select(c => c.Split(' ')).ToList();
                var names = columns.Select(c => c[0].ToLowerInvariant()).ToList();
                var types = columns.Select(c => c.Length == 2 ? c[1] : string.Empty).ToList();

                int IndexOf(string column) => names.IndexOf(column) is var index && index >= 0
                    ? index
                    : throw new InvalidOperationException($"Unknown column '{column}' in table '{statement.Table}'");
                var selected = statement.Columns.Select(IndexOf).ToList();
                var conditions = statement.Conditions.Select(c => (Index: IndexOf(c.Column), Condition: c)).ToList();
                if (values == null) return new RowSet(new List<Row>());

                var rows = lines.Skip(1).Select(line => ParseRow(line, types, path)).ToList();
                var marker = 0;
                var tests = conditions.Select(c =>
                {
                    var type = c.Condition.IsToken ? "token" : types[c.Index];
                    var value = ToValue(c.Condition.IsMarker ? values[marker++] : c.Condition.Literal, type);
                    return (Func<object[], bool>)(row =>
                    {
                        var left = c.Condition.IsToken ? Murmur3.Token((string)row[c.Index]) : row[c.Index];
                        var compared = left is string text ? string.CompareOrdinal(text, (string)value) : ((IComparable)left).CompareTo(value);
                        return c.Condition.Operator == "=" ? compared == 0 : c.Condition.Operator == ">=" ? compared >= 0 : compared <= 0;
                    });
                }).ToList();
                // Conditions on any column are tested row by row, where Cassandra rejects a
                // restriction on a regular column unless ALLOW FILTERING is given.
                var matching = rows.Where(row => tests.All(test => test(row))).ToList();

                // A delete rewrites the file without the matched rows and accepts any conditions,
                // where Cassandra writes a tombstone and requires the partition key to be
                // restricted.
                if (statement.IsDelete)
                {
                    var kept = rows.Except(matching).Select(row => string.Join("\t", row.Select((v, i) => Format(v, types[i]))));
                    File.WriteAllLines(path, new[] { lines[0] }.Concat(kept));
                    return new RowSet(new List<Row>());
                }

                var ordered = matching.OrderBy(row => Murmur3.Token((string)row[0])).AsEnumerable();
                if (statement.IsDistinct) ordered = ordered.GroupBy(row => (string)row[0]).Select(group => group.First());
                return new RowSet(ordered.Select(row => new Row(selected.Select(i => row[i]).ToArray())).ToList());
            }
        }

        private static object[] ParseRow(string line, List<string> types, string path)
        {
            var fields = line.Split('\t');
            if (fields.Length != types.Count) throw new InvalidOperationException($"Row '{line}' of '{path}' does not have {types.Count} columns");
            return fields.Select((field, i) => ToValue(field, types[i])).ToArray();
        }

        /// <summary>
        /// Text as is, timestamps in UTC to the millisecond, uuids as Guid, tokens as long.
        /// </summary>
        private static object ToValue(object value, string type)
        {
            switch (type)
            {
                case "text":
                    return (string)value;
                case "uuid":
                    return value is Guid guid ? guid : Guid.Parse((string)value);
                case "token":
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case "timestamp":
                    var utc = value is DateTime dateTime
                        ? (dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc))
                        : DateTimeOffset.ParseExact((string)value, new[] { TimestampFormat + "zzz", "yyyy-MM-dd HH:mm:sszzz" }, CultureInfo.InvariantCulture, DateTimeStyles.None).UtcDateTime;
                    return new DateTime(utc.Ticks - utc.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
                default:
                    throw new InvalidOperationException($"Unknown column type '{type}'");
            }
        }

        private static string Format(object value, string type)
            => type == "timestamp" ? ((DateTime)value).ToString(TimestampFormat, CultureInfo.InvariantCulture) + "+0000" : value.ToString();
    }
}

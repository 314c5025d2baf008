/*
 * Runs CleaningManager's delete jobs against a keyspace folder holding timetrace.tsv, a table of
 * key, timestamp and uuid rows behind a header. DeleteGlobalPartition removes only the global
 * key's rows whose time lies in the settings' window, both ends included. DeleteAllPartitions does
 * the same for every other key. The private DivideTokenRange and DivideTimeRange helpers are
 * called through reflection to check how the token ring and the window are cut into pieces, and
 * TokenRange.Split is checked for how it halves a range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DalneVel.Tools.Cassandra.Database;
using DalneVel.Tools.Cassandra.Database.Configuration;
using Xunit;

namespace Tests.Tool
{
    /// <summary>
    /// The clean jobs through CleaningManager, as Program joins it, on a keyspace folder of each
    /// test's own. Their loggers share the process-wide configuration that ProgramTests sets, so
    /// they do not run beside it.
    /// </summary>
    [Collection("Process-wide logging")]
    public class CleaningTests
    {
        /// <summary>
        /// This is the key of the partition that DeleteGlobalPartition handles and
        /// DeleteAllPartitions leaves alone.
        /// </summary>
        private const string Global = "-1_-1_-1_-1";
        private const string Header = "i text\tt timestamp\tu uuid";

        /// <summary>
        /// The delete window runs from 00:00:00 to 03:00:00 on 2024-01-01, which the expected rows
        /// below depend on.
        /// </summary>
        private static Settings Settings() => new Settings
        {
            QueueBufferSize = 5,
            QueueMaxConcurrentQueries = 3,
            TokenRangeDivider = 4,
            QueryTimeoutMS = 20000,
            SocketReadTimeoutMS = 12000,
            DeleteStartTime = new DateTime(2024, 1, 1, 0, 0, 0),
            DeleteEndTime = new DateTime(2024, 1, 1, 3, 0, 0),
            LogLevelConsole = "INFO",
            LogLevelFile = "DEBUG"
        };

        /// <summary>
        /// This creates the folder in the current directory and writes one row per tuple,
        /// timestamped "2024-01-01 HH:mm:ss.000+0000" with a random uuid.
        /// </summary>
        private static DatabaseConfig Keyspace(params (string Key, string Time)[] rows)
        {
            var keyspace = "ks_" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(keyspace);
            File.WriteAllLines(Path.Combine(keyspace, "timetrace.tsv"),
                               new[] { Header }.Concat(rows.Select(row => $"{row.Key}\t2024-01-01 {row.Time}.000+0000\t{Guid.NewGuid()}")));
            return new DatabaseConfig { IP = "localhost", Port = 9042, Username = "cassandra", Password = "cassandra", KeySpace = keyspace };
        }

        private static IEnumerable<string> Remaining(DatabaseConfig config)
        {
            var lines = File.ReadAllLines(Path.Combine(config.KeySpace, "timetrace.tsv"));
            Assert.Equal(Header, lines[0]);
            // Offset 11 skips "2024-01-01 ", so "2024-01-01 03:00:01.000+0000" gives "03:00:01".
            // Ordinal sorting keeps the order independent of culture.
            return lines.Skip(1).Select(line => line.Split('\t')[0] + " " + line.Split('\t')[1].Substring(11, 8)).OrderBy(row => row, StringComparer.Ordinal);
        }

        /// <summary>
        /// Invokes a private static method by name with a null target. A throw inside it arrives
        /// wrapped in TargetInvocationException.
        /// </summary>
        private static T Call<T>(string method, params object[] arguments)
            => (T)typeof(CleaningManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments);

        [Fact]
        public async Task Large_partition_loses_its_rows_inside_the_window_in_every_hour()
        {
            var config = Keyspace((Global, "00:00:00"), (Global, "00:30:00"), (Global, "01:30:00"), (Global, "02:45:00"),
                                  (Global, "03:00:00"), (Global, "03:00:01"), ("1_2_3_4", "00:30:00"));
            // A row from the day before, outside the window, that must survive.
            File.AppendAllLines(Path.Combine(config.KeySpace, "timetrace.tsv"), new[] { $"{Global}\t2023-12-31 23:59:59.000+0000\t{Guid.NewGuid()}" });

            await new CleaningManager(Settings(), config).DeleteGlobalPartition();

            // 03:00:00 is removed and 03:00:01 kept, so the end of the window counts as inside.
            // The other key's 00:30 row is untouched.
            Assert.Equal(new[] { "-1_-1_-1_-1 03:00:01", "-1_-1_-1_-1 23:59:59", "1_2_3_4 00:30:00" }, Remaining(config));

            // A read that fails is not reported as a cleaned partition.
            File.AppendAllLines(Path.Combine(config.KeySpace, "timetrace.tsv"), new[] { Global + "\tunreadable" });
            await Assert.ThrowsAsync<InvalidOperationException>(() => new CleaningManager(Settings(), config).DeleteGlobalPartition());
        }

        [Fact]
        public async Task Small_partitions_lose_their_rows_inside_the_window_and_the_global_one_is_left()
        {
            // That makes 32 small partitions, well over the queue buffer of 5, plus one key
            // without underscores.
            var keys = Enumerable.Range(0, 30).Select(i => "7_" + i + "_1_1").Concat(new[] { "a", "1_2_3_4" }).ToList();
            var config = Keyspace(keys.SelectMany(key => new[] { (key, "01:00:00"), (key, "04:00:00") })
                                      .Append((Global, "01:00:00")).ToArray());

            await new CleaningManager(Settings(), config).DeleteAllPartitions();

            // Every 04:00 row stays, and so does the global 01:00 row, although it lies inside the
            // window.
            Assert.Equal(keys.Select(key => key + " 04:00:00").Append(Global + " 01:00:00").OrderBy(row => row, StringComparer.Ordinal), Remaining(config));
        }

        [Fact]
        public void Clean_alone_connects_and_a_missing_keyspace_ends_in_an_exception()
        {
            var config = Keyspace((Global, "01:00:00"));
            // The constructor alone connects and changes no rows.
            new CleaningManager(Settings(), config);
            Assert.Equal(new[] { Global + " 01:00:00" }, Remaining(config));

            config.KeySpace = "missing_" + Guid.NewGuid().ToString("N");
            var error = Assert.Throws<AggregateException>(() => new CleaningManager(Settings(), config));
            // Flatten reaches the message of the exception nested inside the AggregateException.
            Assert.Contains($"Keyspace '{config.KeySpace}' does not exist", error.Flatten().InnerException.Message);
        }

        [Fact]
        public void Token_ranges_cover_the_ring_without_gap_or_overlap_except_the_global_token()
        {
            const long globalToken = 376808643041849650L;
            // With a divider of 7, the ranges are sorted by lower bound so neighbours can be
            // compared.
            var ranges = Call<IEnumerable<TokenRange>>("DivideTokenRange", 7).OrderBy(range => range.LowerBound).ToList();

            Assert.Equal(long.MinValue, ranges.First().LowerBound);
            Assert.Equal(long.MaxValue, ranges.Last().UpperBound);
            for (var i = 1; i < ranges.Count; i++)
            {
                // Each range starts one past the previous end, except after the range ending just
                // before the global token, where that single token is skipped.
                var expectedLower = ranges[i - 1].UpperBound == globalToken - 1 ? globalToken + 1 : ranges[i - 1].UpperBound + 1;
                Assert.Equal(expectedLower, ranges[i].LowerBound);
                Assert.True(ranges[i].LowerBound <= ranges[i].UpperBound);
            }
            Assert.Contains(ranges, range => range.UpperBound == globalToken - 1);
        }

        [Fact]
        public void Splitting_halves_a_range_down_to_single_tokens()
        {
            // The split point is the midpoint rounded down: [10, 15] gives 12, so the halves are
            // [10, 12] and [13, 15].
            Assert.Equal(new[] { "[10, 12]", "[13, 15]" }, new TokenRange(10, 15).Split().Select(range => range.ToString()));
            Assert.Equal(new[] { "[14, 14]", "[15, 15]" }, new TokenRange(14, 15).Split().Select(range => range.ToString()));
            Assert.True(new TokenRange(14, 14).IsSingleToken);
            // ToList forces enumeration, so the throw also counts if Split throws only when
            // enumerated.
            Assert.Throws<Exception>(() => new TokenRange(14, 14).Split().ToList());

            // A range wide enough to span a large part of the ring still splits into two halves
            // that meet without a gap.
            var wide = Call<IEnumerable<TokenRange>>("DivideTokenRange", 2).First();
            var halves = wide.Split().ToList();
            Assert.Equal(wide.LowerBound, halves[0].LowerBound);
            Assert.Equal(halves[0].UpperBound + 1, halves[1].LowerBound);
            Assert.Equal(wide.UpperBound, halves[1].UpperBound);
        }

        [Fact]
        public void Time_ranges_step_by_the_period_and_the_last_is_clipped()
        {
            var start = new DateTime(2024, 1, 1, 0, 0, 0);
            var ranges = Call<IEnumerable<TimeRange>>("DivideTimeRange", start, start.AddMinutes(150), TimeSpan.FromHours(1))
                .Select(range => (range.StartTime.ToString("HH:mm"), range.EndTime.ToString("HH:mm")));
            // 150 minutes in one-hour steps gives two full hours and a last range clipped at
            // 02:30.
            Assert.Equal(new[] { ("00:00", "01:00"), ("01:00", "02:00"), ("02:00", "02:30") }, ranges);

            // Equal start and end still yield one range, which is empty.
            var empty = Call<IEnumerable<TimeRange>>("DivideTimeRange", start, start, TimeSpan.FromHours(1)).Single();
            Assert.Equal((start, start), (empty.StartTime, empty.EndTime));
        }
    }
}

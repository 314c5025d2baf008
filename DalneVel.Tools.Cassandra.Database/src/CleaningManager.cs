/*
 * Deletes timetrace rows whose time lies between the configured start and end, either from the one
 * large '-1_-1_-1_-1' partition or from all other partitions. The large partition is read and
 * deleted in one-hour slices. The other partitions are found by walking the token ring in slices,
 * listing each slice with SELECT DISTINCT and halving it again when that listing times out. For
 * each partition, DeletePartitionThrottled reads the matching row keys page by page and feeds them
 * to a bounded queue whose consumers run the prepared DELETE, so reading waits whenever deletes
 * fall behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Cassandra;
using DalneVel.Tools.Cassandra.Database.Configuration;
using DalneVel.Tools.Cassandra.Database.IO;
using BelvaZo;
using LoggerCategories = BelvaZo.LoggerCategoryUtil.LoggerCategories;

namespace DalneVel.Tools.Cassandra.Database
{
    /// <summary>
    /// Manager for cassandra db cleaning
    /// </summary>
    internal class CleaningManager
    {
        /// <summary>
        /// Token of the global '-1_-1_-1_-1' partition.
        /// </summary>
        private const long GlobalPartitionToken = 376808643041849650L;

        /// <summary>
        /// Constructor for CleaningManager class.
        /// Establishes a connection to the database based on the provided configuration files.
        /// </summary>
        /// <param name="settings">Task settings.</param>
        /// <param name="config">Database settings</param>
        public CleaningManager(Settings settings, DatabaseConfig config)
        {
            Logger = LoggerUtil.GetLogger(LoggerCategories.Tools.Database.Cassandra, "CleaningManager");

            Settings = settings;
            Connection = new Connection(Logger, settings, config);
            StartTime = settings.DeleteStartTime;
            EndTime = settings.DeleteEndTime;

            // The session only exists after ConnectAsync finishes, and PrepareStatement below
            // needs it, so the connect is waited on here; a connect failure leaves the constructor
            // wrapped in an AggregateException.
            Connection.ConnectAsync().Wait();

            DeleteStatement = Connection.PrepareStatement("DELETE FROM timetrace WHERE i = ? AND t = ? AND u = ?");
        }

        private ILogger Logger { get; }
        private Settings Settings { get; }
        private Connection Connection { get; }
        private DateTime StartTime { get; }
        private DateTime EndTime { get; }
        private PreparedStatement DeleteStatement { get; }

        public async Task DeleteGlobalPartition()
        {
            // Each slice is its own read-and-delete pass, run strictly in order; e.g. StartTime
            // 10:00 and EndTime 12:30 give [10:00, 11:00], [11:00, 12:00] and [12:00, 12:30], and
            // the first failure ends the loop.
            var period = TimeSpan.FromHours(1);
            var timeRanges = DivideTimeRange(StartTime, EndTime, period);

            foreach (var timeRange in timeRanges)
            {
                Logger.Debug("Starting time range: {0}", timeRange);
                await DeletePartitionThrottled("-1_-1_-1_-1", timeRange.StartTime, timeRange.EndTime);
                Logger.Info("Time range finished: {0}", timeRange);
            }

            Logger.Info("GLOBAL PARTITION SUCCESSFULLY CLEANED!");
        }

        public async Task DeleteAllPartitions()
        {
            // Ranges run one at a time in ascending token order; an exception from any range stops
            // the whole run.
            var divider = Settings.TokenRangeDivider;
            var tokenRanges = DivideTokenRange(divider);

            foreach (var tokenRange in tokenRanges)
            {
                Logger.Debug("Starting token range: {0}", tokenRange);
                await DeleteTokenRange(tokenRange);
                Logger.Info("Token range finished: {0}", tokenRange);
            }

            Logger.Info("SMALL PARTITIONS SUCCESSFULLY CLEANED!");
        }

        private static IEnumerable<TokenRange> DivideTokenRange(int divider)
        {
            // Splits the 2^64 tokens into divider slices of equal width, and integer division
            // leaves a remainder for the tail range. E.g. with divider 4 the width is
            // 4611686018427387903, the first slice is [long.MinValue, -4611686018427387906], and
            // after four steps nextToken is long.MaxValue - 3, so the final yield covers the last
            // four tokens.
            var tokenRange = (long)(ulong.MaxValue / (ulong)divider);
            var nextToken = long.MinValue;

            for (var i = 0; i < divider; i++)
            {
                var lowerBound = nextToken;
                var upperBound = nextToken + tokenRange - 1;

                // The token of the global partition is excluded from the ranges
                if (lowerBound == GlobalPartitionToken)
                {
                    yield return new TokenRange(lowerBound + 1, upperBound);
                }
                else if (upperBound == GlobalPartitionToken)
                {
                    yield return new TokenRange(lowerBound, upperBound - 1);
                }
                else if (GlobalPartitionToken > lowerBound && GlobalPartitionToken < upperBound)
                {
                    // A slice holding the token strictly inside becomes two slices, so this yields
                    // divider + 2 ranges instead of divider + 1.
                    yield return new TokenRange(lowerBound, GlobalPartitionToken - 1);
                    yield return new TokenRange(GlobalPartitionToken + 1, upperBound);
                }
                else
                {
                    yield return new TokenRange(lowerBound, upperBound);
                }

                nextToken += tokenRange;
            }

            yield return new TokenRange(nextToken, long.MaxValue);
        }

        private static IEnumerable<TimeRange> DivideTimeRange(DateTime startTime, DateTime endTime, TimeSpan period)
        {
            // If startTime is not before endTime, the first check fires at once and a single range
            // [startTime, endTime] is yielded; consecutive ranges share their boundary instant.
            var current = startTime;

            while (true)
            {
                var timeRangeEnd = current + period;

                if (timeRangeEnd >= endTime)
                {
                    timeRangeEnd = endTime;
                    yield return new TimeRange(current, timeRangeEnd);
                    break;
                }

                yield return new TimeRange(current, timeRangeEnd);
                current = timeRangeEnd;
            }
        }

        private async Task DeleteTokenRange(TokenRange tokenRange)
        {
            // Lives for one call: when a listing times out part-way and its halves are listed
            // again, partitions already deleted in the first attempt are skipped instead of being
            // read and deleted a second time.
            var deletedPartitions = new HashSet<string>();

            var remainingTokenRanges = new Queue<TokenRange>();
            remainingTokenRanges.Enqueue(tokenRange);

            // Ranges that keep timing out are halved down to single tokens, which are looked up
            // directly instead of split; the loop ends once every piece has been listed without a
            // timeout.
            while (remainingTokenRanges.Any())
            {
                // Get the token range with the highest priority
                var currentTokenRange = remainingTokenRanges.Dequeue();

                // Handle the single token as a special case
                if (currentTokenRange.IsSingleToken)
                {
                    var token = currentTokenRange.LowerBound;
                    // An empty key from an empty or timed-out lookup is ignored by
                    // DeletePartition, so such a token is skipped, not retried.
                    var partitionKey = await DiscoverSinglePartition(token);
                    await DeletePartition(partitionKey, deletedPartitions);
                    continue;
                }

                // Handle range tokens
                try
                {
                    // Both token bounds are inclusive, matching how TokenRange and
                    // DivideTokenRange build their bounds.
                    var rawQuery = "SELECT DISTINCT i FROM timetrace" +
                                   $" WHERE token(i) >= {currentTokenRange.LowerBound}" +
                                   $" AND token(i) <= {currentTokenRange.UpperBound}";

                    Logger.Debug("Executing raw query: {0}", rawQuery);

                    var query = new SimpleStatement(rawQuery);
                    query.SetPageSize(100); // Read 100 rows per page
                    var rowSet = await Connection.ExecuteAsync(query);

                    // Iterating the RowSet fetches further pages of 100 as it goes, so a timeout
                    // can come after some partitions were already deleted.
                    foreach (var row in rowSet)
                    {
                        var partitionKey = row.GetValue<string>(0);
                        await DeletePartition(partitionKey, deletedPartitions);
                    }
                }
                catch (Exception ex)
                {
                    // Any other error aborts the whole cleaning run.
                    if (!IsTimeoutException(ex))
                        throw;

                    // If the execution was terminated, split the token range and return it to the queue for processing again
                    currentTokenRange.Split()
                        .ForEach(x => remainingTokenRanges.Enqueue(x));

                    Logger.Warn("Fetching all partitions for token range timed out: {0}", currentTokenRange);
                }
            }
        }

        private async Task DeletePartition(string partitionKey, ISet<string> deletedPartitions)
        {
            // DiscoverSinglePartition returns an empty key when it found nothing or timed out.
            if (string.IsNullOrEmpty(partitionKey))
                return;

            // Ignore the huge partition from cleaning
            if (partitionKey == "-1_-1_-1_-1")
                return;

            if (deletedPartitions.Contains(partitionKey))
                return;

            await DeletePartitionThrottled(partitionKey, StartTime, EndTime);
            Logger.Info("Partition deleted: {0}", partitionKey);

            // Recorded only after the delete pass returns; if it throws, the exception leaves
            // DeleteTokenRange and the key is never added.
            deletedPartitions.Add(partitionKey);
        }

        private async Task DeletePartitionThrottled(string partitionKey, DateTime startTime, DateTime endTime)
        {
            // Times are formatted as given and tagged +0000, so Cassandra reads them as UTC; both
            // bounds are inclusive.
            var startString = startTime.ToString("yyyy-MM-dd HH:mm:ss");
            var endString = endTime.ToString("yyyy-MM-dd HH:mm:ss");

            var query = "SELECT i, t, u FROM timetrace WHERE i = ? AND t >= '" + startString + "+0000' AND t <= '" + endString + "+0000';";

            var bufferSize = Settings.QueueBufferSize;
            var maxConcurrentConsumers = Settings.QueueMaxConcurrentQueries;

            // A new queue per call, because FlushAsync completes the underlying block and a
            // completed block accepts no further items.
            var queue = new AsyncBoundedQueue<TimeTraceKey>(bufferSize, maxConcurrentConsumers, DeleteFunc);
            Exception readException = null;

            try
            {
                Logger.Debug("Executing raw query: {0}", query);

                var statement = new SimpleStatement(query, partitionKey);
                statement.SetPageSize(100); // Read 100 rows per page
                var rowSet = await Connection.ExecuteAsync(statement);

                foreach (var row in rowSet)
                {
                    var key = new TimeTraceKey(row);
                    // Waits only while QueueBufferSize keys are already waiting, which holds the
                    // read to the pace of the deletes.
                    await queue.EnqueueAsync(key);
                }
            }
            catch (Exception ex)
            {
                // A read failure is logged, and rethrown once the deletes already queued have run,
                // so the caller neither counts the partition as cleaned nor reports success.
                Logger.Error($"Reading partition '{partitionKey}' from {startTime} to {endTime} failed:\n{ex}");
                readException = ex;
            }

            Logger.Debug("Flushing pending queries for partition: " + partitionKey);
            // Reached on success and on read failure alike, so deletes already queued finish
            // before the method returns or rethrows.
            await queue.FlushAsync();
            Logger.Debug("Flushed pending queries for partition: " + partitionKey);
            // ExceptionDispatchInfo keeps the read failure's original stack trace.
            if (readException != null) ExceptionDispatchInfo.Throw(readException);
        }

        /// <summary>
        /// Runs with up to QueueMaxConcurrentQueries instances at once, all binding the one
        /// prepared statement. Exceptions stay inside because one escaping would fault the
        /// ActionBlock, dropping the keys still queued and making FlushAsync fail.
        /// </summary>
        private async Task DeleteFunc(TimeTraceKey key)
        {
            try
            {
                Logger.Debug("Executing delete for {0}", key);
                var boundStatement = DeleteStatement.Bind(key.Index, key.TimeStamp, key.TimeUUID);
                await Connection.ExecuteAsync(boundStatement);
            }
            catch (Exception ex)
            {
                // A failed delete is logged and the remaining deletes go on
                Logger.Error($"Deleting partition {key} failed:\n{ex}");
            }
        }

        /// <summary>
        /// Reads only the first row for one token. It returns string.Empty when no row matches or
        /// the query times out, and other errors propagate.
        /// </summary>
        private async Task<string> DiscoverSinglePartition(long token)
        {
            try
            {
                Logger.Info($"Discovering single partition for token: {token}");

                var rawQuery = $"SELECT i FROM timetrace WHERE token(i) = {token}";

                Logger.Debug("Executing raw query: {0}", rawQuery);

                var query = new SimpleStatement(rawQuery);
                query.SetPageSize(1);
                var rowSet = await Connection.ExecuteAsync(query);
                var row = rowSet.FirstOrDefault();

                if (row == null)
                {
                    Logger.Debug("Discovering single partition for token yielded no results: {0}", token);
                    return string.Empty;
                }

                var partitionKey = row.GetValue<string>(0);
                Logger.Info($"Discovered partition '{partitionKey}' for token '{token}'");
                return partitionKey;
            }
            catch (Exception ex)
            {
                if (!IsTimeoutException(ex))
                    throw;

                Logger.Error("Discovering single partition for token timed out: {0}", token);
                return string.Empty;
            }
        }

        /// <summary>
        /// Compares exact runtime types, so subclasses of these exceptions do not count. For an
        /// AggregateException only direct inner exceptions are checked: one wrapping a
        /// ReadTimeoutException counts, one wrapping another AggregateException does not.
        /// </summary>
        private static bool IsTimeoutException(Exception ex)
        {
            Type[] timeoutExceptions =
            {
                typeof(NoHostAvailableException),
                typeof(OperationTimedOutException),
                typeof(ReadTimeoutException),
                typeof(ReadFailureException),
                typeof(TimeoutException)
            };

            if (timeoutExceptions.Contains(ex.GetType()))
                return true;

            if (ex is AggregateException ae)
                return ae.InnerExceptions.Any(x => timeoutExceptions.Contains(x.GetType()));

            return false;
        }
    }
}

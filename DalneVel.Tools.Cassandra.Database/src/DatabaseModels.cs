/*
 * Small immutable models used by CleaningManager: a time slice, the three-column key of one
 * timetrace row, and an inclusive token interval that can halve itself when listing it times out.
 */
using System;
using System.Collections.Generic;
using Cassandra;

namespace DalneVel.Tools.Cassandra.Database
{
    /// <summary>
    /// Simple time range model class
    /// </summary>
    internal class TimeRange
    {
        public DateTime StartTime { get; }
        public DateTime EndTime { get; }

        public TimeRange(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public override string ToString()
        {
            return $"[{StartTime}, {EndTime}]";
        }
    }

    /// <summary>
    /// Simple partition key model class
    /// </summary>
    internal class TimeTraceKey
    {
        public string Index { get; }
        public DateTime TimeStamp { get; }
        public Guid TimeUUID { get; }

        /// <summary>
        /// Reads columns by position, so the query must select i, t and u in that order, as
        /// DeletePartitionThrottled does.
        /// </summary>
        public TimeTraceKey(Row row)
        {
            Index = row.GetValue<string>(0);
            TimeStamp = row.GetValue<DateTime>(1);
            TimeUUID = row.GetValue<Guid>(2);
        }

        public override string ToString()
        {
            return $"{Index} @ {TimeStamp}";
        }
    }

    /// <summary>
    /// Simple range token model class
    /// </summary>
    internal class TokenRange
    {
        public long LowerBound { get; }
        public long UpperBound { get; }
        /// <summary>
        /// Both bounds are inclusive, so equal bounds hold exactly one token.
        /// </summary>
        public bool IsSingleToken => LowerBound == UpperBound;

        public TokenRange(long lowerBound, long upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public IEnumerable<TokenRange> Split()
        {
            if (IsSingleToken)
            {
                // DeleteTokenRange handles single tokens before splitting, so its calls never
                // reach this.
                throw new Exception($"Cannot split a single token range. {this}");
            }

            // Integer division rounds down, so the lower half gets range + 1 tokens; e.g.
            // TokenRange(10, 16) gives range 3 and halves [10, 13] and [14, 16].
            var range = (UpperBound - LowerBound) / 2;

            // This happens for two adjacent tokens, e.g. TokenRange(14, 15):
            // [TokenRange(14, 14), TokenRange(15, 15)]
            if (range == 0)
            {
                yield return new TokenRange(LowerBound, LowerBound);
                yield return new TokenRange(UpperBound, UpperBound);
            }
            else
            {
                // e.g. TokenRange(10, 15): [TokenRange(10, 12), TokenRange(13, 15)]
                yield return new TokenRange(LowerBound, LowerBound + range);
                yield return new TokenRange(LowerBound + range + 1, UpperBound);
            }
        }

        public override string ToString()
        {
            return $"[{LowerBound}, {UpperBound}]";
        }
    }
}

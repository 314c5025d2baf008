/*
 * Value key that pairs a category with an extra name. It compares by value, so two keys built from
 * equal parts match in dictionaries and hash sets.
 */
using System;
using BelvaZo.LoggerCategoryUtil;

namespace BelvaZo
{
    internal class LoggerCacheKey : IEquatable<LoggerCacheKey>
    {
        private LoggerCacheKey(ILoggerCategory category, string additionalName)
        {
            Category = category;
            AdditionalName = additionalName;
        }

        public ILoggerCategory Category { get; }

        public string AdditionalName { get; }

        public static LoggerCacheKey Create(ILoggerCategory category, string additionalName)
        {
            return new LoggerCacheKey(category, additionalName);
        }

        public bool Equals(LoggerCacheKey other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The category uses its own Equals. The name uses ordinal string equality, so names
            // that differ only in case make different keys.
            return Equals(Category, other.Category) && AdditionalName == other.AdditionalName;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            
            // An instance of a subclass never equals a LoggerCacheKey, even when its parts are
            // equal.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((LoggerCacheKey)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null part hashes as zero. The category hash is multiplied by 397 before the
                // name hash is XORed in.
                return ((Category != null ? Category.GetHashCode() : 0) * 397) ^ (AdditionalName != null ? AdditionalName.GetHashCode() : 0);
            }
        }
    }
}

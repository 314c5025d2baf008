using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil;
using BelvaZo.ProvidedLoggerUtil.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace BelvaZo
{
    /// <summary>
    /// Holds the rules that map categories to levels and providers. A reader-writer lock guards the
    /// list, and serialization writes the list under the name "Rules".
    /// </summary>
    [Serializable]
    public class LoggerConfiguration : ILoggerConfiguration, IEquatable<ILoggerConfiguration>, ISerializable
    {
        /// <summary>
        /// this() has already created a lock and an empty list. Both are replaced here with a fresh
        /// lock and the deserialized list.
        /// </summary>
        protected LoggerConfiguration(SerializationInfo info, StreamingContext context) : this()
        {
            if (info == null) throw new ArgumentNullException("info");

            // The key must match the name used in GetObjectData, or deserialization cannot find
            // the rules.
            var newRules = (List<LoggerConfigRule>)info.GetValue(nameof(Rules),
                                                                 typeof(List<LoggerConfigRule>));
            RulesLock = new ReaderWriterLockSlim();
            Rules = newRules;
        }

        private LoggerConfiguration(IEnumerable<LoggerConfigRule> rules)
        {
            RulesLock = new ReaderWriterLockSlim();
            Rules = new List<LoggerConfigRule>(rules);
        }

        private LoggerConfiguration()
        {
            RulesLock = new ReaderWriterLockSlim();
            Rules = new List<LoggerConfigRule>();
        }

        /// <summary>
        /// A new instance is returned on every access, so adding rules to it never affects another
        /// caller.
        /// </summary>
        public static ILoggerConfiguration Empty => Create();

        /// <summary>
        /// A new instance is built on every access. It has one rule: Warn and above for all
        /// categories, including sub-categories and scope, written to the console.
        /// </summary>
        public static ILoggerConfiguration Default => new LoggerConfiguration(new List<LoggerConfigRule>
                                                                              {
                                                                                  LoggerConfigRule.Create(LogLevel.Warn,
                                                                                                          LoggerCategories.All,
                                                                                                          true, true,
                                                                                                          new ConsoleLoggerProvider())
                                                                              });

        public IEnumerable<ILoggerCategory> ContainedCategories
        {
            get
            {
                RulesLock.EnterReadLock();
                try
                {
                    // A category appears once per rule, so it can repeat. SetConfiguration
                    // collapses the repeats into a set. ToList reads the rules under the lock.
                    return Rules.Select(r => r.Category).ToList();
                }
                finally
                {
                    RulesLock.ExitReadLock();
                }
            }
        }

        private ReaderWriterLockSlim RulesLock { get; }

        private List<LoggerConfigRule> Rules { get; }

        public static LoggerConfiguration Create() => new LoggerConfiguration(new List<LoggerConfigRule> { });

        /// <summary>
        /// A rule with IncludeSubLevels matches every category its own category contains. Otherwise
        /// the category must be equal. ToList takes a snapshot under the lock, so the caller can
        /// enumerate it while rules change.
        /// </summary>
        public IEnumerable<LoggerConfigRule> GetRules(ILoggerCategory category)
        {
            RulesLock.EnterReadLock();
            try
            {
                return Rules.Where(rule => rule.IncludeSubLevels ? rule.Category.Contains(category)
                                                                 : rule.Category.Equals(category)).ToList();
            }
            finally
            {
                RulesLock.ExitReadLock();
            }
        }

        public void AddRule(LoggerConfigRule rule)
        {
            RulesLock.EnterWriteLock();
            try
            {
                Rules.Add(rule);
            }
            finally
            {
                RulesLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Each rule takes the write lock separately. Readers may see part of the batch before the
        /// rest is added.
        /// </summary>
        public void AddRules(IEnumerable<LoggerConfigRule> rules)
        {
            foreach (LoggerConfigRule r in rules) AddRule(r);
        }

        /// <summary>
        /// Merges another LoggerConfiguration into this one and returns the categories of the
        /// incoming rules. Any other implementation throws. An incoming configuration with no rules
        /// leaves this one unchanged and returns an empty set.
        /// </summary>
        public HashSet<ILoggerCategory> AggregateWith(ILoggerConfiguration configuration)
        {
            if (configuration is not LoggerConfiguration loggerConfiguration) throw new InvalidOperationException("Cannot aggregate LoggerConfiguration with " + configuration.GetType().Name);

            // The set drops incoming rules that are equal under LoggerConfigRule equality, so each
            // is merged only once. The incoming list is read under its own lock.
            HashSet<LoggerConfigRule> newRules;
            loggerConfiguration.RulesLock.EnterReadLock();
            try
            {
                newRules = new HashSet<LoggerConfigRule>(loggerConfiguration.Rules);
            }
            finally
            {
                loggerConfiguration.RulesLock.ExitReadLock();
            }
            if (newRules.Count <= 0) return new HashSet<ILoggerCategory>();

            HashSet<ILoggerCategory> affectedCategories = new HashSet<ILoggerCategory>();

            // The upgradeable read lock is held first and then upgraded to the write lock for the
            // changes.
            RulesLock.EnterUpgradeableReadLock();
            try
            {
                HashSet<LoggerConfigRule> alreadyAdded = new HashSet<LoggerConfigRule>();
                //We need a list to allow for modification in the loop that gathers the rules to change
                List<LoggerConfigRule> existingRules = Rules.ToList();

                RulesLock.EnterWriteLock();
                try
                {
                    foreach (LoggerConfigRule newRule in newRules)
                    {
                        affectedCategories.Add(newRule.Category);

                        // An existing rule equal to the incoming one, or else the first with its
                        // level, category and flags whatever its providers, is swapped for a merged
                        // rule. The snapshot takes the merged rule too, so a later incoming rule
                        // with that level, category and flags merges into it.
                        LoggerConfigRule existingRule = existingRules.FirstOrDefault(r => r.Equals(newRule))
                                                        ?? existingRules.FirstOrDefault(r => r.EqualsIgnoringProviders(newRule));
                        if (existingRule != null)
                        {
                            //Merges the providers so the new ones will also be used.
                            IEnumerable<ILoggerProvider> newProviders = existingRule.LoggerProviders.Union(newRule.LoggerProviders);
                            // Level and flags are those of both rules. Only the providers are
                            // combined, as a union of both sets.
                            LoggerConfigRule mergedRule = LoggerConfigRule.Create(newRule.LogLevel, newRule.Category, newRule.IncludeSubLevels, newRule.IncludeScope, newProviders);

                            Rules.Remove(existingRule);
                            Rules.Add(mergedRule);
                            existingRules[existingRules.IndexOf(existingRule)] = mergedRule;

                            alreadyAdded.Add(newRule);
                        }
                    }

                    // Incoming rules with no such existing rule are appended unchanged.
                    foreach (LoggerConfigRule remainingRule in newRules.Except(alreadyAdded))
                    {
                        Rules.Add(remainingRule);
                    }
                }
                finally
                {
                    RulesLock.ExitWriteLock();
                }
            }
            finally
            {
                RulesLock.ExitUpgradeableReadLock();
            }

            // Contains every incoming category, merged or appended, so the factory reloads all of
            // them.
            return affectedCategories;
        }

        /// <summary>
        /// Only another LoggerConfiguration can be equal.
        /// </summary>
        public bool Equals(ILoggerConfiguration other)
        {
            if (other is not LoggerConfiguration) return false;
            return Equals((object)other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly before the rule lists are compared.
            return obj.GetType() == GetType() && Equals((LoggerConfiguration)obj);
        }

        /// <summary>
        /// Equals ignores the order of the rules and checks only membership, so the count is what
        /// every equal configuration shares.
        /// </summary>
        public override int GetHashCode()
        {
            RulesLock.EnterReadLock();
            try
            {
                return Rules != null ? Rules.Count : 0;
            }
            finally
            {
                RulesLock.ExitReadLock();
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");

            GetObjectData(info, context);
        }

        /// <summary>
        /// The list is copied under the read lock, so later changes do not affect the serialized
        /// data.
        /// </summary>
        protected void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            RulesLock.EnterReadLock();
            try
            {
                info.AddValue(nameof(Rules), Rules.ToList());
            }
            finally
            {
                RulesLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Each list is copied under its own lock, and the two locks are never held together. Two
        /// configurations comparing each other at the same time therefore cannot deadlock.
        /// </summary>
        protected bool Equals(LoggerConfiguration other)
        {
            RulesLock.EnterReadLock();
            List<LoggerConfigRule> rules;
            try
            {
                rules = Rules.ToList();
            }
            finally
            {
                RulesLock.ExitReadLock();
            }

            other.RulesLock.EnterReadLock();
            List<LoggerConfigRule> otherRules;
            try
            {
                otherRules = other.Rules.ToList();
            }
            finally
            {
                other.RulesLock.ExitReadLock();
            }

            // The comparison ignores order: the counts must be equal and every rule must appear in
            // the other list. Two empty lists are equal.
            if (rules.Count != otherRules.Count) return false;
            if (rules.Count == 0) return true;

            return rules.All(otherRules.Contains);
        }
    }
}

using System.Collections.Generic;
using BelvaZo.LoggerCategoryUtil;

namespace BelvaZo
{
    /// <summary>
    /// The rules that map categories to levels and outputs.
    /// </summary>
    public interface ILoggerConfiguration
    {
        IEnumerable<ILoggerCategory> ContainedCategories { get; }

        IEnumerable<LoggerConfigRule> GetRules(ILoggerCategory category);

        HashSet<ILoggerCategory> AggregateWith(ILoggerConfiguration configuration);
    }
}

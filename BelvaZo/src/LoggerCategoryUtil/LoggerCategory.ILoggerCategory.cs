/*
 * A node in the tree of logger categories, whose Name is its full dotted path, such as
 * Monitor.Processor under Monitor, walked through its parent, children and descendants.
 */
using System.Collections.Generic;

namespace BelvaZo.LoggerCategoryUtil
{
    /// <summary>
    /// A node of the category tree.
    /// </summary>
    public interface ILoggerCategory
    {
        string Name { get; }

        ILoggerCategory Parent { get; }

        IEnumerable<ILoggerCategory> Children { get; }

        IEnumerable<ILoggerCategory> Descendants { get; }

        IEnumerable<ILoggerCategory> SelfAndDescendants { get; }

        void AddChild(ILoggerCategory child);

        bool Contains(ILoggerCategory category);
    }
}

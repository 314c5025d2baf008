/*
 * Builds the Monitor branch of the logger category tree: a root parented to LoggerCategories.All
 * with two leaf children, Processor and Memory, each constructed with the Monitor node as parent.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.Monitor
{
    [Serializable]
    public class MonitorCategory : ALoggerCategory
    {
        private MonitorCategory(ILoggerCategory parent) : base(parent, "Monitor")
        {
        }

        private MonitorCategory()
        {
        }

        public ProcessorCategory Processor { get; private set; }
        public MemoryCategory Memory { get; private set; }

        /// <summary>
        /// Reads LoggerCategories.All; a direct call builds a new tree that is distinct from
        /// LoggerCategories.Monitor.
        /// </summary>
        public static MonitorCategory Create()
        {
            var category = new MonitorCategory(LoggerCategories.All);
            // Processor is created before Memory; both receive this node as parent.
            category.Processor = ProcessorCategory.Create(category);
            category.Memory = MemoryCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class ProcessorCategory : ALoggerCategory
    {
        private ProcessorCategory(ILoggerCategory parent) : base(parent, "Processor")
        {
        }

        private ProcessorCategory()
        {
        }

        public static ProcessorCategory Create(ILoggerCategory parent)
        {
            // Leaf with no child properties.
            return new ProcessorCategory(parent);
        }
    }

    [Serializable]
    public class MemoryCategory : ALoggerCategory
    {
        private MemoryCategory(ILoggerCategory parent) : base(parent, "Memory")
        {
        }

        private MemoryCategory()
        {
        }

        public static MemoryCategory Create(ILoggerCategory parent)
        {
            return new MemoryCategory(parent);
        }
    }
}

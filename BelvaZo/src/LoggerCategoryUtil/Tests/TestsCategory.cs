/*
 * Builds the Tests branch of the logger category tree as a short chain. The root is parented to
 * LoggerCategories.All, with one System child, and under it two leaves, Performance and
 * RepositoryLoggerProvider. Each Create constructs its own node and passes it as the parent to the
 * next level's Create.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.Tests
{
    [Serializable]
    public class TestsCategory : ALoggerCategory
    {
        private TestsCategory(ILoggerCategory parent) : base(parent, "Tests")
        {
        }

        private TestsCategory()
        {
        }

        /// <summary>
        /// Inside TestsCategory this property name hides the System namespace, so a
        /// namespace-qualified name written in this class body would need global::System.
        /// </summary>
        public SystemCategory System { get; private set; }

        public static TestsCategory Create()
        {
            var category = new TestsCategory(LoggerCategories.All);
            category.System = SystemCategory.Create(category);
            return category;
        }
    }


    [Serializable]
    public class SystemCategory : ALoggerCategory
    {
        private SystemCategory(ILoggerCategory parent) : base(parent, "System")
        {
        }

        private SystemCategory()
        {
        }

        public PerformanceCategory Performance { get; private set; }
        public RepositoryLoggerProviderCategory RepositoryLoggerProvider { get; private set; }

        /// <summary>
        /// Builds Performance before RepositoryLoggerProvider; both get this System node as parent,
        /// giving chains such as All → Tests → System → Performance.
        /// </summary>
        public static SystemCategory Create(ILoggerCategory parent)
        {
            var category = new SystemCategory(parent);
            category.Performance = PerformanceCategory.Create(category);
            category.RepositoryLoggerProvider = RepositoryLoggerProviderCategory.Create(category);
            return category;
        }
    }


    [Serializable]
    public class PerformanceCategory : ALoggerCategory
    {
        private PerformanceCategory(ILoggerCategory parent) : base(parent, "Performance")
        {
        }

        private PerformanceCategory()
        {
        }

        public static PerformanceCategory Create(ILoggerCategory parent)
        {
            return new PerformanceCategory(parent);
        }
    }


    [Serializable]
    public class RepositoryLoggerProviderCategory : ALoggerCategory
    {
        private RepositoryLoggerProviderCategory(ILoggerCategory parent) : base(parent, "RepositoryLoggerProvider")
        {
        }

        private RepositoryLoggerProviderCategory()
        {
        }

        public static RepositoryLoggerProviderCategory Create(ILoggerCategory parent)
        {
            return new RepositoryLoggerProviderCategory(parent);
        }
    }
}

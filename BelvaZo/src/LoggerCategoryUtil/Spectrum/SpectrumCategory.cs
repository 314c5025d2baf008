/*
 * Builds the Spectrum branch: a root parented to LoggerCategories.All with a single Caching leaf
 * that takes the root as its parent.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.Spectrum
{
    [Serializable]
    public class SpectrumCategory : ALoggerCategory
    {
        private SpectrumCategory(ILoggerCategory parent) : base(parent, "Spectrum")
        {
        }

        private SpectrumCategory()
        {
        }

        public CachingCategory Caching { get; private set; }

        /// <summary>
        /// Reads LoggerCategories.All; each call builds a new pair of nodes.
        /// </summary>
        public static SpectrumCategory Create()
        {
            var category = new SpectrumCategory(LoggerCategories.All);
            category.Caching = CachingCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class CachingCategory : ALoggerCategory
    {
        private CachingCategory(ILoggerCategory parent) : base(parent, "Caching")
        {
        }

        private CachingCategory()
        {
        }

        public static CachingCategory Create(ILoggerCategory parent)
        {
            // Leaf named "Caching", a different node from DataMiner's CacheCategory, which passes
            // "Cache".
            return new CachingCategory(parent);
        }
    }
}

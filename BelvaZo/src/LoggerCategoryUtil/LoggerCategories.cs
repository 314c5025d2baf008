/*
 * Holds one shared instance of each top-level logger category tree, built once through static
 * property initializers. It also holds the All node, which every top-level Create in these files
 * uses as its parent.
 */
using BelvaZo.LoggerCategoryUtil.DataGateway;
using BelvaZo.LoggerCategoryUtil.DataMiner;
using BelvaZo.LoggerCategoryUtil.Monitor;
using BelvaZo.LoggerCategoryUtil.Repositories;
using BelvaZo.LoggerCategoryUtil.Scripting;
using BelvaZo.LoggerCategoryUtil.Serialization;
using BelvaZo.LoggerCategoryUtil.SLNetConnection;
using BelvaZo.LoggerCategoryUtil.Spectrum;
using BelvaZo.LoggerCategoryUtil.Subscriptions;
using BelvaZo.LoggerCategoryUtil.Tests;
using BelvaZo.LoggerCategoryUtil.Tools;

namespace BelvaZo.LoggerCategoryUtil
{
    public static class LoggerCategories
    {
        /// <summary>
        /// All must remain the first initializer. C# runs static initializers in textual order, and
        /// every Create below reads LoggerCategories.All, so moving this line down would pass null
        /// as their parent.
        /// </summary>
        public static AggregateAllCategory All { get; }  = AggregateAllCategory.Create();
        /// <summary>
        /// Each getter-only property is assigned once during type initialization, so every later
        /// read returns the same tree instance rather than building a new one.
        /// </summary>
        public static RepositoryCategory Repositories { get; } = RepositoryCategory.Create();
        public static SLNetConnectionCategory SLNetConnection { get; } = SLNetConnectionCategory.Create();
        public static DataGatewayCategory DataGateway { get; } = DataGatewayCategory.Create();
        public static MonitorCategory Monitor { get; } = MonitorCategory.Create();
        public static SpectrumCategory Spectrum { get; } = SpectrumCategory.Create();
        public static SerializationCategory Serialization { get; } = SerializationCategory.Create();
        public static TestsCategory Tests { get; } = TestsCategory.Create();
        public static SubscriptionCategory Subscription { get; } = SubscriptionCategory.Create();
        public static ToolsCategory Tools { get; } = ToolsCategory.Create();
        public static ScriptingCategory Scripting { get; } = ScriptingCategory.Create();
        public static DataMinerCategory DataMiner { get; } = DataMinerCategory.Create();
    }
}

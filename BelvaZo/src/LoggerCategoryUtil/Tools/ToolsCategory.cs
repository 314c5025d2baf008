/*
 * Builds the Tools branch: a root parented to LoggerCategories.All, a Database child, and beneath
 * it a Cassandra leaf. That leaf's type comes from the DataGateway namespace, which is why that
 * namespace is imported.
 */
using BelvaZo.LoggerCategoryUtil.DataGateway;
using System;

namespace BelvaZo.LoggerCategoryUtil.Tools
{
    [Serializable]
    public class ToolsCategory : ALoggerCategory
    {
        private ToolsCategory(ILoggerCategory parent) : base(parent, "Tools")
        {
        }

        private ToolsCategory()
        {
        }

        public DatabaseCategory Database { get; private set; }

        public static ToolsCategory Create()
        {
            var category = new ToolsCategory(LoggerCategories.All);
            category.Database = DatabaseCategory.Create(category);
            return category;
        }
    }


    [Serializable]
    public class DatabaseCategory : ALoggerCategory
    {
        private DatabaseCategory(ILoggerCategory parent) : base(parent, "Database")
        {
        }

        private DatabaseCategory()
        {
        }

        public CassandraCategory Cassandra { get; private set; }

        public static DatabaseCategory Create(ILoggerCategory parent)
        {
            // Calls the same CassandraCategory.Create that DataGatewayCategory uses, but with the
            // Database node as parent. This Cassandra node is therefore a separate object with the
            // chain All → Tools → Database → Cassandra.
            var category = new DatabaseCategory(parent);
            category.Cassandra = CassandraCategory.Create(category);
            return category;
        }
    }
}

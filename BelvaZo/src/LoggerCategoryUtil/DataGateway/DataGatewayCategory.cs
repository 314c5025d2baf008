/*
 * Builds the DataGateway branch of a logger category tree. The root node is parented to
 * LoggerCategories.All and has ten children, and Migration and ObjectRef each add one more level
 * of leaves. Every type hands its parent and a fixed name string to the ALoggerCategory
 * constructor. Each static Create constructs its own node first and then passes that node as the
 * parent to its children's Create methods, so one call builds a whole subtree. All child
 * properties here have private setters, so the shape can't be changed from outside once Create
 * returns.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.DataGateway
{
    [Serializable]
    public class DataGatewayCategory : ALoggerCategory
    {
        /// <summary>
        /// Only Create calls this private constructor, and it always passes LoggerCategories.All,
        /// so a DataGatewayCategory never has any other parent.
        /// </summary>
        private DataGatewayCategory(ILoggerCategory parent) : base(parent, "DataGateway")
        {
        }

        private DataGatewayCategory()
        {
        }

        /// <summary>
        /// Each child property is null from construction until Create reaches the statement that
        /// assigns it.
        /// </summary>
        public CassandraCategory Cassandra { get; private set; }
        public TrendingCategory Trending { get; private set; }
        public CassandraClusterCategory CassandraCluster { get; private set; }
        public DBSCategory DBS { get; private set; }
        public FileOffloadCategory FileOffload { get; private set; }
        public StorageQueuesCategory StorageQueues { get; private set; }
        public ElasticCategory Elastic { get; private set; }
        public ObjectRefCategory ObjectRef { get; private set; }
        public MigrationCategory Migration { get; private set; }
        public CloudStorageCategory CloudStorage { get; private set; }

        /// <summary>
        /// Reads LoggerCategories.All, so when the LoggerCategories static initializer runs this,
        /// All must already be set. Each call builds a fresh set of nodes, so calling it directly
        /// gives objects distinct from those held by LoggerCategories.DataGateway.
        /// </summary>
        public static DataGatewayCategory Create()
        {
            var category = new DataGatewayCategory(LoggerCategories.All);
            // Children are built in the order of these statements, not the order the properties
            // are declared. Each child receives a half-built parent whose later child properties
            // are still null at that point.
            category.Cassandra = CassandraCategory.Create(category);
            category.CassandraCluster = CassandraClusterCategory.Create(category);
            category.DBS = DBSCategory.Create(category);
            category.Trending = TrendingCategory.Create(category);
            category.FileOffload = FileOffloadCategory.Create(category);
            category.StorageQueues = StorageQueuesCategory.Create(category);
            category.Elastic = ElasticCategory.Create(category);
            category.ObjectRef = ObjectRefCategory.Create(category);
            // MigrationCategory.Create builds a CC leaf beneath the new node, so this one call
            // adds two levels.
            category.Migration = MigrationCategory.Create(category);
            // CloudStorage is created last, so only when this line has run are all ten child
            // properties non-null.
            category.CloudStorage = CloudStorageCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class MigrationCategory : ALoggerCategory
    {
        private MigrationCategory(ILoggerCategory parent) : base(parent, "Migration")
        {
        }

        private MigrationCategory()
        {
        }

        public CCCategory CC { get; private set; }

        /// <summary>
        /// Same pattern one level down: construct with the given parent, then create the single CC
        /// child with this node as parent. Via DataGatewayCategory.Create the parent chain is All →
        /// DataGateway → Migration → CC.
        /// </summary>
        public static MigrationCategory Create(ILoggerCategory parent)
        {
            var category = new MigrationCategory(parent);
            category.CC = CCCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class CCCategory : ALoggerCategory
    {
        private CCCategory(ILoggerCategory parent) : base(parent, "CC")
        {
        }

        private CCCategory()
        {
        }

        /// <summary>
        /// A leaf with no child properties, so Create is only the private constructor applied to
        /// the given parent.
        /// </summary>
        public static CCCategory Create(ILoggerCategory parent)
        {
            return new CCCategory(parent);
        }
    }

    [Serializable]
    public class ObjectRefCategory : ALoggerCategory
    {
        private ObjectRefCategory(ILoggerCategory parent) : base(parent, "ObjectRef")
        {
        }

        private ObjectRefCategory()
        {
        }

        public TreeElementsCategory TreeElements { get; private set; }
        public TransactionsCategory Transactions { get; private set; }

        /// <summary>
        /// Builds two leaves, TreeElements first and then Transactions, both parented to this
        /// ObjectRef node, giving chains such as All → DataGateway → ObjectRef → Transactions.
        /// </summary>
        public static ObjectRefCategory Create(ILoggerCategory parent)
        {
            var category = new ObjectRefCategory(parent);
            category.TreeElements = TreeElementsCategory.Create(category);
            category.Transactions = TransactionsCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class TransactionsCategory : ALoggerCategory
    {
        private TransactionsCategory(ILoggerCategory parent) : base(parent, "Transactions")
        {
        }

        private TransactionsCategory()
        {
        }

        public static TransactionsCategory Create(ILoggerCategory parent)
        {
            return new TransactionsCategory(parent);
        }
    }

    [Serializable]
    public class ElasticCategory : ALoggerCategory
    {
        private ElasticCategory(ILoggerCategory parent) : base(parent, "Elastic")
        {
        }

        private ElasticCategory()
        {
        }

        public static ElasticCategory Create(ILoggerCategory parent)
        {
            // Leaf; nothing beneath Elastic.
            return new ElasticCategory(parent);
        }
    }

    [Serializable]
    public class TreeElementsCategory : ALoggerCategory
    {
        private TreeElementsCategory(ILoggerCategory parent) : base(parent, "TreeElements")
        {
        }

        private TreeElementsCategory()
        {
        }

        public static TreeElementsCategory Create(ILoggerCategory parent)
        {
            return new TreeElementsCategory(parent);
        }
    }

    [Serializable]
    public class StorageQueuesCategory : ALoggerCategory
    {
        private StorageQueuesCategory(ILoggerCategory parent) : base(parent, "StorageQueues")
        {
        }

        private StorageQueuesCategory()
        {
        }

        public static StorageQueuesCategory Create(ILoggerCategory parent)
        {
            // Leaf; nothing beneath StorageQueues.
            return new StorageQueuesCategory(parent);
        }
    }

    /// <summary>
    /// Leaf under DataGateway, and under Tools/Database.
    /// </summary>
    [Serializable]
    public class CassandraCategory : ALoggerCategory
    {
        private CassandraCategory(ILoggerCategory parent) : base(parent, "Cassandra")
        {
        }

        private CassandraCategory()
        {
        }

        /// <summary>
        /// Every call returns a new instance, so the Cassandra node under DataGateway and the one
        /// under Tools.Database are separate objects that differ only in their parent.
        /// </summary>
        public static CassandraCategory Create(ILoggerCategory parent)
        {
            return new CassandraCategory(parent);
        }
    }

    [Serializable]
    public class CassandraClusterCategory : ALoggerCategory
    {
        private CassandraClusterCategory(ILoggerCategory parent) : base(parent, "CassandraCluster")
        {
        }

        private CassandraClusterCategory()
        {
        }

        public static CassandraClusterCategory Create(ILoggerCategory parent)
        {
            return new CassandraClusterCategory(parent);
        }
    }

    [Serializable]
    public class DBSCategory : ALoggerCategory
    {
        private DBSCategory(ILoggerCategory parent) : base(parent, "DBS")
        {
        }

        private DBSCategory()
        {
        }

        public static DBSCategory Create(ILoggerCategory parent)
        {
            // Leaf; the name string is the short form "DBS" exactly as the type name has it.
            return new DBSCategory(parent);
        }
    }

    [Serializable]
    public class TrendingCategory : ALoggerCategory
    {
        private TrendingCategory(ILoggerCategory parent) : base(parent, "Trending")
        {
        }

        private TrendingCategory()
        {
        }

        public static TrendingCategory Create(ILoggerCategory parent)
        {
            return new TrendingCategory(parent);
        }
    }

    [Serializable]
    public class FileOffloadCategory : ALoggerCategory
    {
        private FileOffloadCategory(ILoggerCategory parent) : base(parent, "FileOffload")
        {
        }

        private FileOffloadCategory()
        {
        }

        public static FileOffloadCategory Create(ILoggerCategory parent)
        {
            return new FileOffloadCategory(parent);
        }
    }

    [Serializable]
    public class CloudStorageCategory : ALoggerCategory
    {
        private CloudStorageCategory(ILoggerCategory parent) : base(parent, "CloudStorage")
        {
        }

        private CloudStorageCategory()
        {
        }

        /// <summary>
        /// Leaf; takes whatever parent it is given, which in DataGatewayCategory.Create is the
        /// DataGateway node.
        /// </summary>
        public static CloudStorageCategory Create(ILoggerCategory parent)
        {
            return new CloudStorageCategory(parent);
        }
    }
}

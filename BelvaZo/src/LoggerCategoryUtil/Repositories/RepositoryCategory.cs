/*
 * Builds the Repository branch, the largest logger category tree here: a root parented to
 * LoggerCategories.All with thirteen children, several of which build their own subtrees. Node
 * types are reused at many points. ClusterCategory is created under Factory, Registry,
 * MessageHandler, DataSet, Search and Clone. MessageHandler appears both under Repository and
 * under Registry, and each MessageHandler again builds DataSet, Search, Alarm and Clone, which
 * Repository also holds directly. Every Create call makes new instances, so each appearance is a
 * separate object set apart only by its parent chain.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.Repositories
{
    [Serializable]
    public class FactoryCategory : ALoggerCategory
    {
        private FactoryCategory(ILoggerCategory parent) : base(parent, "Factory")
        {
        }

        private FactoryCategory()
        {
        }

        public ClusterCategory Cluster { get; private set; }

        /// <summary>
        /// Adds one Cluster leaf, giving the chain All → Repository → Factory → Cluster.
        /// </summary>
        public static FactoryCategory Create(ILoggerCategory parent)
        {
            var category = new FactoryCategory(parent);
            category.Cluster = ClusterCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class MessageHandlerCategory : ALoggerCategory
    {
        private MessageHandlerCategory(ILoggerCategory parent) : base(parent, "MessageHandler")
        {
        }

        private MessageHandlerCategory()
        {
        }

        /// <summary>
        /// Alarm is declared before Search, but Create builds Search first; declaration order has
        /// no effect on construction.
        /// </summary>
        public DataSetCategory DataSet { get; private set; }
        public AlarmCategory Alarm { get; private set; }
        public SearchCategory Search { get; private set; }
        public ETLCategory ETL { get; private set; }
        public ClusterCategory Cluster { get; private set; }
        public CloneCategory Clone { get; private set; }


        /// <summary>
        /// Builds six children. DataSet, Search, Clone and this node's own Cluster each contribute
        /// one ClusterCategory, so every MessageHandler subtree holds four Cluster nodes.
        /// </summary>
        public static MessageHandlerCategory Create(ILoggerCategory parent)
        {
            var category = new MessageHandlerCategory(parent);
            category.DataSet = DataSetCategory.Create(category);
            category.Search = SearchCategory.Create(category);
            category.Alarm = AlarmCategory.Create(category);
            category.ETL = ETLCategory.Create(category);
            category.Cluster = ClusterCategory.Create(category);
            category.Clone = CloneCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class RegistryCategory : ALoggerCategory
    {
        private RegistryCategory(ILoggerCategory parent) : base(parent, "Registry")
        {
        }

        private RegistryCategory()
        {
        }

        /// <summary>
        /// This MessageHandler subtree is separate from RepositoryCategory.MessageHandler; the two
        /// come from separate Create calls and differ in parent (Registry versus Repository).
        /// </summary>
        public MessageHandlerCategory MessageHandler { get; private set; }

        public ClusterCategory Cluster { get; private set; }

        /// <summary>
        /// The Registry subtree therefore holds five Cluster nodes: four inside MessageHandler plus
        /// the one assigned after it.
        /// </summary>
        public static RegistryCategory Create(ILoggerCategory parent)
        {
            var category = new RegistryCategory(parent);
            category.MessageHandler = MessageHandlerCategory.Create(category);
            category.Cluster = ClusterCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class RepositoryCategory : ALoggerCategory
    {
        /// <summary>
        /// Only Create calls this, always with LoggerCategories.All.
        /// </summary>
        private RepositoryCategory(ILoggerCategory parent) : base(parent, "Repository")
        {
        }

        private RepositoryCategory()
        {
        }

        public RegistryCategory Registry { get; private set; }
        public FactoryCategory Factory { get; private set; }
        public SessionCategory Session { get; private set; }
        public MessageHandlerCategory MessageHandler { get; private set; }
        public ClientCategory Client { get; private set; }
        public AlarmCategory Alarm { get; private set; }
        public InfoCategory Info { get; private set; }
        public SearchCategory Search { get; private set; }
        public CloneCategory Clone { get; private set; }

        public DataSetCategory DataSet { get; private set; }
        public RequestHandlerCategory RequestHandler { get; private set; }
        public TaskCategory Task { get; private set; }
        public SecurityCategory Security { get; private set; }


        /// <summary>
        /// Reads LoggerCategories.All, so it depends on All being initialized first when called
        /// from the LoggerCategories initializer. A full tree holds thirteen ClusterCategory nodes:
        /// five under Registry, one under Factory, four under MessageHandler, and one each under
        /// DataSet, Search and Clone. It also holds four QueryAnalyzer nodes: under the two
        /// MessageHandler Alarms, under Alarm and under Info.
        /// </summary>
        public static RepositoryCategory Create()
        {
            var category = new RepositoryCategory(LoggerCategories.All);
            // Children are built in statement order, which differs from property declaration
            // order. Each receives this partly built node, whose later child properties are still
            // null. Registry's MessageHandler is complete before Repository's own MessageHandler
            // is started, and the two share no nodes.
            category.Registry = RegistryCategory.Create(category);
            category.Factory = FactoryCategory.Create(category);
            category.Session = SessionCategory.Create(category);
            category.MessageHandler = MessageHandlerCategory.Create(category);
            category.Client = ClientCategory.Create(category);
            category.DataSet = DataSetCategory.Create(category);
            category.Search = SearchCategory.Create(category);
            category.Clone = CloneCategory.Create(category);
            category.Alarm = AlarmCategory.Create(category);
            category.Info = InfoCategory.Create(category);
            category.RequestHandler = RequestHandlerCategory.Create(category);
            category.Task = TaskCategory.Create(category);
            category.Security = SecurityCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class ClientCategory : ALoggerCategory
    {
        private ClientCategory(ILoggerCategory parent) : base(parent, "Client")
        {
        }

        private ClientCategory()
        {
        }

        public PipeCategory Pipe { get; private set; }

        /// <summary>
        /// Adds a Pipe leaf, giving the chain All → Repository → Client → Pipe.
        /// </summary>
        public static ClientCategory Create(ILoggerCategory parent)
        {
            var category = new ClientCategory(parent);
            category.Pipe = PipeCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class PipeCategory : ALoggerCategory
    {
        private PipeCategory(ILoggerCategory parent) : base(parent, "Pipe")
        {
        }

        private PipeCategory()
        {
        }

        public static PipeCategory Create(ILoggerCategory parent)
        {
            // Leaf; Pipe exists only under ClientCategory.
            return new PipeCategory(parent);
        }
    }

    [Serializable]
    public class DataSetCategory : ALoggerCategory
    {
        private DataSetCategory(ILoggerCategory parent) : base(parent, "DataSet")
        {
        }

        private DataSetCategory()
        {
        }

        public ClusterCategory Cluster { get; private set; }

        /// <summary>
        /// Each DataSetCategory gets its own Cluster leaf, so Repository.DataSet.Cluster and
        /// Repository.MessageHandler.DataSet.Cluster are different objects.
        /// </summary>
        public static DataSetCategory Create(ILoggerCategory parent)
        {
            var category = new DataSetCategory(parent);
            category.Cluster = ClusterCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class SearchCategory : ALoggerCategory
    {
        private SearchCategory(ILoggerCategory parent) : base(parent, "Search")
        {
        }

        private SearchCategory()
        {
        }

        public ClusterCategory Cluster { get; private set; }

        public static SearchCategory Create(ILoggerCategory parent)
        {
            // Same one-child shape as DataSetCategory; Search nodes under Repository and under
            // each MessageHandler each get their own Cluster.
            var category = new SearchCategory(parent);
            category.Cluster = ClusterCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class CloneCategory : ALoggerCategory
    {
        private CloneCategory(ILoggerCategory parent) : base(parent, "Clone")
        {
        }

        private CloneCategory()
        {
        }

        public ClusterCategory Cluster { get; private set; }

        public static CloneCategory Create(ILoggerCategory parent)
        {
            // Same one-child shape; each of the three Clone nodes in a full Repository tree
            // carries its own Cluster leaf.
            var category = new CloneCategory(parent);
            category.Cluster = ClusterCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class ETLCategory : ALoggerCategory
    {
        private ETLCategory(ILoggerCategory parent) : base(parent, "ETL")
        {
        }

        private ETLCategory()
        {
        }

        public static ETLCategory Create(ILoggerCategory parent)
        {
            // Leaf that appears only under MessageHandler, not directly under Repository.
            return new ETLCategory(parent);
        }
    }

    [Serializable]
    public class ClusterCategory : ALoggerCategory
    {
        private ClusterCategory(ILoggerCategory parent) : base(parent, "Cluster")
        {
        }

        private ClusterCategory()
        {
        }

        public static ClusterCategory Create(ILoggerCategory parent)
        {
            // Leaf. Every call makes a new node with the fixed name "Cluster", so the parent
            // argument is the only thing that differs among the thirteen Cluster nodes of one
            // Repository tree.
            return new ClusterCategory(parent);
        }
    }

    [Serializable]
    public class AlarmCategory : ALoggerCategory
    {
        private AlarmCategory(ILoggerCategory parent) : base(parent, "Alarm")
        {
        }

        private AlarmCategory()
        {
        }

        /// <summary>
        /// Set by Create to a fresh QueryAnalyzerCategory whose name string is "QueryAnalyzer".
        /// </summary>
        public QueryAnalyzerCategory QueryAnalzer { get; private set; }

        public static AlarmCategory Create(ILoggerCategory parent)
        {
            // Each Alarm node gets its own QueryAnalyzer leaf; in a full Repository tree this runs
            // three times, for both MessageHandler Alarms and for Repository.Alarm.
            var category = new AlarmCategory(parent);
            category.QueryAnalzer = QueryAnalyzerCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class InfoCategory : ALoggerCategory
    {
        private InfoCategory(ILoggerCategory parent) : base(parent, "Info")
        {
        }

        private InfoCategory()
        {
        }

        public QueryAnalyzerCategory QueryAnalzer { get; private set; }

        /// <summary>
        /// Same single-leaf shape as AlarmCategory; Info appears only directly under Repository, so
        /// this runs once per Repository tree.
        /// </summary>
        public static InfoCategory Create(ILoggerCategory parent)
        {
            var category = new InfoCategory(parent);
            category.QueryAnalzer = QueryAnalyzerCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class QueryAnalyzerCategory : ALoggerCategory
    {
        private QueryAnalyzerCategory(ILoggerCategory parent) : base(parent, "QueryAnalyzer")
        {
        }

        private QueryAnalyzerCategory()
        {
        }

        public static QueryAnalyzerCategory Create(ILoggerCategory parent)
        {
            // Leaf with the fixed name "QueryAnalyzer"; its parent is either an Alarm or an Info
            // node.
            return new QueryAnalyzerCategory(parent);
        }
    }

    [Serializable]
    public class RequestHandlerCategory : ALoggerCategory
    {
        private RequestHandlerCategory(ILoggerCategory parent) : base(parent, "RequestHandler")
        {
        }

        private RequestHandlerCategory()
        {
        }

        /// <summary>
        /// Unlike every other child property in these trees, this setter is public, so code outside
        /// the class can replace the Execution node after Create has set it.
        /// </summary>
        public RequestExecutionCategory Execution { get; set; }

        public static RequestHandlerCategory Create(ILoggerCategory parent)
        {
            var category = new RequestHandlerCategory(parent);
            category.Execution = RequestExecutionCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class RequestExecutionCategory : ALoggerCategory
    {
        /// <summary>
        /// The type is RequestExecutionCategory, but the name passed to the base is just
        /// "Execution".
        /// </summary>
        private RequestExecutionCategory(ILoggerCategory parent) : base(parent, "Execution")
        {
        }

        private RequestExecutionCategory()
        {
        }

        public static RequestExecutionCategory Create(ILoggerCategory parent)
        {
            return new RequestExecutionCategory(parent);
        }
    }

    [Serializable]
    public class TaskCategory : ALoggerCategory
    {
        private TaskCategory(ILoggerCategory parent) : base(parent, "Task")
        {
        }

        private TaskCategory()
        {
        }

        public static TaskCategory Create(ILoggerCategory parent)
        {
            // Leaf directly under Repository.
            return new TaskCategory(parent);
        }
    }

    [Serializable]
    public class SecurityCategory : ALoggerCategory
    {
        private SecurityCategory(ILoggerCategory parent) : base(parent, "Security")
        {
        }

        private SecurityCategory()
        {
        }

        public static SecurityCategory Create(ILoggerCategory parent)
        {
            // Leaf directly under Repository; no children.
            return new SecurityCategory(parent);
        }
    }


    [Serializable]
    public class SessionCategory : ALoggerCategory
    {
        private SessionCategory(ILoggerCategory parent) : base(parent, "Session")
        {
        }

        private SessionCategory()
        {
        }

        public ConnectionPoolCategory ConnectionPool { get; private set; }

        /// <summary>
        /// Starts a single-child chain Session → ConnectionPool → Connection, which Create builds
        /// top-down by passing each new node on as the next parent.
        /// </summary>
        public static SessionCategory Create(ILoggerCategory parent)
        {
            var category = new SessionCategory(parent);
            category.ConnectionPool = ConnectionPoolCategory.Create(category);
            return category;
        }
    }


    [Serializable]
    public class ConnectionPoolCategory : ALoggerCategory
    {
        private ConnectionPoolCategory(ILoggerCategory parent) : base(parent, "ConnectionPool")
        {
        }

        private ConnectionPoolCategory()
        {
        }

        public ConnectionCategory Connection { get; private set; }

        public static ConnectionPoolCategory Create(ILoggerCategory parent)
        {
            // The ConnectionPool node must exist before the Connection leaf so it can serve as
            // that leaf's parent.
            var category = new ConnectionPoolCategory(parent);
            category.Connection = ConnectionCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class ConnectionCategory : ALoggerCategory
    {
        private ConnectionCategory(ILoggerCategory parent) : base(parent, "Connection")
        {
        }

        private ConnectionCategory()
        {
        }

        public static ConnectionCategory Create(ILoggerCategory parent)
        {
            // Deepest node of the Session chain: All → Repository → Session → ConnectionPool →
            // Connection.
            return new ConnectionCategory(parent);
        }
    }
}

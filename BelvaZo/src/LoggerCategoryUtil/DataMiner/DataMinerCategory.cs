/*
 * Builds the DataMiner branch of the logger category tree. The root node is parented to
 * LoggerCategories.All and has five children, and only Spi goes deeper, through Module to the
 * Client, Host and Publish leaves. Every node passes its parent and a fixed name string to
 * ALoggerCategory. Each Create constructs its own node before passing it as the parent to the
 * Create methods of its children. The deepest chains are All → DataMiner → Spi → Module → Client,
 * Host or Publish.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.DataMiner
{
    [Serializable]
    public class DataMinerCategory : ALoggerCategory
    {
        /// <summary>
        /// Only Create calls this, always with LoggerCategories.All as the parent.
        /// </summary>
        private DataMinerCategory(ILoggerCategory parent) : base(parent, "DataMiner")
        {
        }

        private DataMinerCategory()
        {
        }

        public CacheCategory Cache { get; private set; }
        public ElementCategory Element { get; private set; }
        public SpiCategory Spi { get; private set; }
        public NatsCategory Nats { get; private set; }
        public DiagnosticsCategory Diagnostics { get; private set; }

        /// <summary>
        /// Relies on LoggerCategories.All having been initialized when LoggerCategories runs this
        /// during its own static initialization. Each call builds new nodes, so a direct call gives
        /// a tree separate from LoggerCategories.DataMiner.
        /// </summary>
        public static DataMinerCategory Create()
        {
            var category = new DataMinerCategory(LoggerCategories.All);
            // Children are created in statement order with this partly built node as parent;
            // Diagnostics is still null while Cache is being built.
            category.Cache = CacheCategory.Create(category);
            category.Element = ElementCategory.Create(category);
            category.Spi = SpiCategory.Create(category);
            category.Nats = NatsCategory.Create(category);
            category.Diagnostics = DiagnosticsCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class CacheCategory : ALoggerCategory
    {
        private CacheCategory(ILoggerCategory parent) : base(parent, "Cache")
        {
        }

        private CacheCategory()
        {
        }

        public static CacheCategory Create(ILoggerCategory parent)
        {
            return new CacheCategory(parent);
        }
    }

    [Serializable]
    public class ElementCategory : ALoggerCategory
    {
        private ElementCategory(ILoggerCategory parent) : base(parent, "Element")
        {
        }

        private ElementCategory()
        {
        }

        public static ElementCategory Create(ILoggerCategory parent)
        {
            return new ElementCategory(parent);
        }
    }

    [Serializable]
    public class SpiCategory : ALoggerCategory
    {
        private SpiCategory(ILoggerCategory parent) : base(parent, "Spi")
        {
        }

        private SpiCategory()
        {
        }

        /// <summary>
        /// Holds a ModuleCategory whose own Create fills in three leaves, so SpiCategory.Create
        /// yields three levels: Spi, Module and the leaves.
        /// </summary>
        public ModuleCategory Module { get; private set; }

        public static SpiCategory Create(ILoggerCategory parent)
        {
            var category = new SpiCategory(parent);
            // Module must be built after the Spi node exists, because it receives that node as its
            // parent.
            category.Module = ModuleCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class NatsCategory : ALoggerCategory
    {
        private NatsCategory(ILoggerCategory parent) : base(parent, "Nats")
        {
        }

        private NatsCategory()
        {
        }

        public static NatsCategory Create(ILoggerCategory parent)
        {
            return new NatsCategory(parent);
        }
    }

    [Serializable]
    public class DiagnosticsCategory : ALoggerCategory
    {
        private DiagnosticsCategory(ILoggerCategory parent) : base(parent, "Diagnostics")
        {
        }

        private DiagnosticsCategory()
        {
        }

        /// <summary>
        /// Leaf; Diagnostics has no children and is created last by DataMinerCategory.Create.
        /// </summary>
        public static DiagnosticsCategory Create(ILoggerCategory parent)
        {
            return new DiagnosticsCategory(parent);
        }
    }


    [Serializable]
    public class ModuleCategory : ALoggerCategory
    {
        private ModuleCategory(ILoggerCategory parent) : base(parent, "Module")
        {
        }

        private ModuleCategory()
        {
        }

        /// <summary>
        /// The types carry a Module suffix, but the name strings they pass to the base are just
        /// "Client", "Host" and "Publish".
        /// </summary>
        public ClientModuleCategory Client { get; private set; }
        public HostModuleCategory Host { get; private set; }
        public PublishModuleCategory Publish { get; private set; }

        /// <summary>
        /// Creates Client, Host and Publish in that order, each as a leaf whose parent is this
        /// Module node.
        /// </summary>
        public static ModuleCategory Create(ILoggerCategory parent)
        {
            var category = new ModuleCategory(parent);
            category.Client = ClientModuleCategory.Create(category);
            category.Host = HostModuleCategory.Create(category);
            category.Publish = PublishModuleCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class ClientModuleCategory : ALoggerCategory
    {
        /// <summary>
        /// ClientCategory in the Repositories namespace passes the same name "Client"; the two are
        /// different types with different parent chains.
        /// </summary>
        private ClientModuleCategory(ILoggerCategory parent) : base(parent, "Client")
        {
        }

        private ClientModuleCategory()
        {
        }

        public static ClientModuleCategory Create(ILoggerCategory parent)
        {
            return new ClientModuleCategory(parent);
        }
    }

    [Serializable]
    public class HostModuleCategory : ALoggerCategory
    {
        private HostModuleCategory(ILoggerCategory parent) : base(parent, "Host")
        {
        }

        private HostModuleCategory()
        {
        }

        public static HostModuleCategory Create(ILoggerCategory parent)
        {
            return new HostModuleCategory(parent);
        }
    }

    [Serializable]
    public class PublishModuleCategory : ALoggerCategory
    {
        private PublishModuleCategory(ILoggerCategory parent) : base(parent, "Publish")
        {
        }

        private PublishModuleCategory()
        {
        }

        public static PublishModuleCategory Create(ILoggerCategory parent)
        {
            return new PublishModuleCategory(parent);
        }
    }
}

/*
 * Builds the SLNetConnection branch of the logger category tree: a root parented to
 * LoggerCategories.All with two leaves, Async and Subscriber, created in that order with the root
 * as their parent.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.SLNetConnection
{
    [Serializable]
    public class SLNetConnectionCategory : ALoggerCategory
    {
        /// <summary>
        /// Only Create calls this, always passing LoggerCategories.All.
        /// </summary>
        private SLNetConnectionCategory(ILoggerCategory parent) : base(parent, "SLNetConnection")
        {
        }

        private SLNetConnectionCategory()
        {
        }

        public AsyncCategory Async { get; private set; }

        public SubscriberCategory Subscriber { get; private set; }

        /// <summary>
        /// Reads LoggerCategories.All; a direct call builds a tree distinct from
        /// LoggerCategories.SLNetConnection.
        /// </summary>
        public static SLNetConnectionCategory Create()
        {
            var category = new SLNetConnectionCategory(LoggerCategories.All);
            category.Async = AsyncCategory.Create(category);
            category.Subscriber = SubscriberCategory.Create(category);
            return category;
        }
    }

    [Serializable]
    public class AsyncCategory : ALoggerCategory
    {
        private AsyncCategory(ILoggerCategory parent) : base(parent, "Async")
        {
        }

        private AsyncCategory()
        {
        }

        public static AsyncCategory Create(ILoggerCategory parent)
        {
            return new AsyncCategory(parent);
        }
    }

    [Serializable]
    public class SubscriberCategory : ALoggerCategory
    {
        private SubscriberCategory(ILoggerCategory parent) : base(parent, "Subscriber")
        {
        }

        private SubscriberCategory()
        {
        }

        public static SubscriberCategory Create(ILoggerCategory parent)
        {
            // Leaf; it is unrelated to SubscriptionCategory in the Subscriptions namespace, which
            // is a separate top-level node.
            return new SubscriberCategory(parent);
        }
    }
}

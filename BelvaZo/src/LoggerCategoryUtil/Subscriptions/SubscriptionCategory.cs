/*
 * Defines the Subscription logger category, a childless top-level node that Create always parents
 * to LoggerCategories.All.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.Subscriptions
{
    [Serializable]
    public class SubscriptionCategory : ALoggerCategory
    {
        private SubscriptionCategory(ILoggerCategory parent) : base(parent, "Subscription")
        {
        }

        private SubscriptionCategory()
        {
        }

        public static SubscriptionCategory Create()
        {
            return new SubscriptionCategory(LoggerCategories.All);
        }
    }
}

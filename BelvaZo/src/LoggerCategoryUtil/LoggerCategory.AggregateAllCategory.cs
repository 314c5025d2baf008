/*
 * A category with no parent and the default name "All", built only through Create.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil
{
    [Serializable]
    public class AggregateAllCategory: ALoggerCategory
    {
        private AggregateAllCategory() {}

        public static AggregateAllCategory Create()
        {
            return new AggregateAllCategory();
        }
    }
}

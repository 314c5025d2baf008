/*
 * Defines the ProtoBuf logger category leaf, which SerializationCategory.Create attaches beneath
 * the Serialization node.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.Serialization.ProtoBuf
{
    [Serializable]
    public class ProtoBufCategory : ALoggerCategory
    {
        private ProtoBufCategory(ILoggerCategory parent) : base(parent, "ProtoBuf")
        {
        }

        private ProtoBufCategory()
        {
        }

        /// <summary>
        /// Uses whatever parent it is given; in these files only SerializationCategory passes one.
        /// </summary>
        public static ProtoBufCategory Create(ILoggerCategory parent)
        {
            return new ProtoBufCategory(parent);
        }
    }
}

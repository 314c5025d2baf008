/*
 * Builds the Serialization branch: a root parented to LoggerCategories.All with one ProtoBuf leaf.
 * That leaf's type lives in the nested Serialization.ProtoBuf namespace, hence the extra using.
 */
using BelvaZo.LoggerCategoryUtil.Serialization.ProtoBuf;
using System;

namespace BelvaZo.LoggerCategoryUtil.Serialization
{
    [Serializable]
    public class SerializationCategory : ALoggerCategory
    {
        private SerializationCategory(ILoggerCategory parent) : base(parent, "Serialization")
        {
        }

        private SerializationCategory()
        {
        }

        public ProtoBufCategory ProtoBuf { get; private set; }

        public static SerializationCategory Create()
        {
            var category = new SerializationCategory(LoggerCategories.All);
            category.ProtoBuf = ProtoBufCategory.Create(category);
            return category;
        }
    }
}

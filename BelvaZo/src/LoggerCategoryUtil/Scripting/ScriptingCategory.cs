/*
 * Defines the Scripting logger category, a single childless node whose parent is always
 * LoggerCategories.All.
 */
using System;

namespace BelvaZo.LoggerCategoryUtil.Scripting
{
    [Serializable]
    public class ScriptingCategory : ALoggerCategory
    {
        private ScriptingCategory(ILoggerCategory parent) : base(parent, "Scripting")
        {
        }

        private ScriptingCategory()
        {
        }

        public static ScriptingCategory Create()
        {
            return new ScriptingCategory(LoggerCategories.All);
        }
    }
}

using System.Collections.Generic;
using BelvaZo.LoggerCategoryUtil;

namespace BelvaZo
{
    /// <summary>
    /// Raised after a configuration is set, with the categories it affected.
    /// </summary>
    public delegate void ConfigurationChanged(ILoggerConfiguration configuration, IEnumerable<ILoggerCategory> changedCategories);
}

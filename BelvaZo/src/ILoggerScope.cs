using System.Collections.Generic;
using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo
{
    /// <summary>
    /// A scope that can enable a level and add outputs for it beyond the logger's own rules.
    /// </summary>
    public interface ILoggerScope
    {
        bool IsEnabled(LogLevel level);

        IEnumerable<IProvidedLogger> GetTargetsFor(LogLevel level);
    }
}

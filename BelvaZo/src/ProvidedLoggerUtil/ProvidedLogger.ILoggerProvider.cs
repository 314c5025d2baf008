using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo.ProvidedLoggerUtil
{
    /// <summary>
    /// Creates or shares the output that a rule writes to.
    /// </summary>
    public interface ILoggerProvider
    {
        IProvidedLogger CreateLogger(bool includeScope);
    }
}

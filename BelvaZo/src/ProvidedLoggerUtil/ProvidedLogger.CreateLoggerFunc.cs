using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo.ProvidedLoggerUtil
{
    /// <summary>
    /// Builds a new output with the given formatter.
    /// </summary>
    public delegate IProvidedLogger CreateLoggerFunc<T>(IFormatter<T> formatter, bool includeScope);
}

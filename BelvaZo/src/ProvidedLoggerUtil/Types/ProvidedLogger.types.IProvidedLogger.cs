namespace BelvaZo.ProvidedLoggerUtil.Types
{
    /// <summary>
    /// An output that log events are written to, shared by reference count.
    /// </summary>
    public interface IProvidedLogger : IReferenceCountable
    {
        bool IncludeScope { get; }

        void Flush();

        void Initialize();

        void Write(LogEventInfo logEvent);

        bool Equals(IProvidedLogger other);
    }
}

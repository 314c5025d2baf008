namespace BelvaZo
{
    /// <summary>
    /// Turns a log event into what an output writes.
    /// </summary>
    public interface IFormatter<T>
    {
        T Format(LogEventInfo logEvent);
    }
}

namespace BelvaZo.ProvidedLoggerUtil
{
    /// <summary>
    /// Receives each formatted message with the identifier of its output.
    /// </summary>
    public delegate void LogFunc(string identifier, string message);
}

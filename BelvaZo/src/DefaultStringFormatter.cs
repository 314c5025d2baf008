/*
 * Formats an event as one line of timestamp to milliseconds, level, logger name and message,
 * separated by pipes. Placeholders in the message are filled from the event's arguments using the
 * invariant culture.
 */
using System;
using System.Globalization;

namespace BelvaZo
{
    [Serializable]
    public class DefaultStringFormatter : IFormatter<string>
    {
        private DefaultStringFormatter()
        {
        }

        public string Format(LogEventInfo logEvent)
        {
            var messageToFormat = logEvent.Message;
            if (logEvent.Args != null && logEvent.Args.Length > 0)
            {
                try
                {
                    // If the message and arguments don't match, the exception is swallowed and the
                    // unformatted message is written.
                    messageToFormat = string.Format(CultureInfo.InvariantCulture, logEvent.Message, logEvent.Args);
                }
                catch
                {
                }
            }

            return $"{logEvent.Timestamp:yyyy'-'MM'-'dd'T'HH':'mm':'ss.fff}|{logEvent.LogLevel}|{logEvent.Logger.Name}|{messageToFormat}";
        }

        public static IFormatter<string> Instance { get; } = new DefaultStringFormatter();
    }
}

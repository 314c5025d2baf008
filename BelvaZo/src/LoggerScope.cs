/*
 * Links a logger to an optional parent scope, so a chain of scopes answers as one. A level is
 * enabled if any logger up the chain enables it. Targets are gathered from this logger first, then
 * from each ancestor in order, and repeats are kept. A null parent ends the chain.
 */
using BelvaZo.ProvidedLoggerUtil;
using BelvaZo.ProvidedLoggerUtil.Types;
using System;
using System.Collections.Generic;

namespace BelvaZo
{
    internal class LoggerScope : ILoggerScope
    {
        public LoggerScope(ILogger logger, ILoggerScope parentScope)
        {
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            ParentScope = parentScope;
        }

        public ILogger Logger { get; }
        public ILoggerScope ParentScope { get; }

        public bool IsEnabled(LogLevel level)
        {
            if (Logger.IsEnabled(level)) return true;
            return ParentScope != null && ParentScope.IsEnabled(level);
        }

        public IEnumerable<IProvidedLogger> GetTargetsFor(LogLevel level)
        {
            List<IProvidedLogger> providedLoggers = new List<IProvidedLogger>();
            if (Logger.IsEnabled(level)) providedLoggers.AddRange(Logger.GetTargetsFor(level, true));
            if (ParentScope != null) providedLoggers.AddRange(ParentScope.GetTargetsFor(level));

            return providedLoggers;
        }
    }
}

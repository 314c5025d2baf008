/*
 * A single stateless shared scope that treats every level as disabled and returns no log targets.
 */
using BelvaZo.ProvidedLoggerUtil.Types;
using System.Collections.Generic;
using System.Linq;

namespace BelvaZo
{
    internal class NullScope : ILoggerScope
    {
        private NullScope()
        {
        }

        public static NullScope Instance { get; } = new NullScope();

        public bool IsEnabled(LogLevel level) => false;
        public IEnumerable<IProvidedLogger> GetTargetsFor(LogLevel level) => Enumerable.Empty<IProvidedLogger>();
    }
}

using System;
using System.Threading.Tasks;
using Cassandra;
using DalneVel.Tools.Cassandra.Database.Configuration;
using BelvaZo;

namespace DalneVel.Tools.Cassandra.Database
{
    /// <summary>
    /// A database connection encapsulation class
    /// </summary>
    internal class Connection
    {
        private ILogger Logger { get; }
        private Cluster Cluster { get; }
        private ISession Session { get; set; }

        /// <summary>
        /// Constructor for Connection class
        /// </summary>
        /// <param name="logger">Logger for internal logging use.</param>
        /// <param name="settings">Task settings to use.</param>
        /// <param name="config">Database configuration to use.</param>
        public Connection(ILogger logger, Settings settings, DatabaseConfig config)
        {
            Logger = logger;

            // The query timeout applies per request in the driver and the socket read timeout per
            // connection; a short query timeout leads to more range splits.
            Cluster = Cluster.Builder()
                .AddContactPoint(config.IP)
                .WithPort(config.Port)
                .WithCredentials(config.Username, config.Password)
                .WithQueryTimeout(settings.QueryTimeoutMS)
                .WithSocketOptions(new SocketOptions()
                    .SetReadTimeoutMillis(settings.SocketReadTimeoutMS)
                    )
                .WithDefaultKeyspace(config.KeySpace)
                .Build();

            Session = null;
        }

        /// <summary>
        /// Established a connection to the database.
        /// This is required before using the <c>ExecuteAsync</c> methods.
        /// </summary>
        public async Task ConnectAsync()
        {
            // Fixed 20 second limit; the connect task is not cancelled when it runs out.
            const int timeout = 20000;

            Logger.Info("Connecting to database... ");
            var connectTask = Cluster.ConnectAsync();
            if (await Task.WhenAny(connectTask, Task.Delay(timeout)) == connectTask)
            {
                // Reading Result is safe here because WhenAny returned the connect task, so it has
                // already finished.
                Session = connectTask.Result;
                Logger.Info("Successfully connected to the database!");
            }
            else
            {
                var errorMsg = $"Could not connect to the database within {timeout} ms";
                Logger.Error(errorMsg);
                throw new Exception(errorMsg);
            }
        }

        /// <summary>
        /// Executes the given query on the database.
        /// </summary>
        /// <param name="statement">SQL statement to execute.</param>
        /// <returns>Task with a RowSet of query results.</returns>
        public Task<RowSet> ExecuteAsync(IStatement statement)
        {
            // Session is null until ConnectAsync succeeds; calling this earlier throws a
            // NullReferenceException.
            return Session.ExecuteAsync(statement);
        }

        /// <summary>
        /// Creates a prepared statement from the given query string
        /// </summary>
        /// <param name="query">Prepared statement query.</param>
        /// <returns>New prepared statement.</returns>
        public PreparedStatement PrepareStatement(string query)
        {
            // Prepare runs synchronously against the server.
            return Session.Prepare(query);
        }
    }
}

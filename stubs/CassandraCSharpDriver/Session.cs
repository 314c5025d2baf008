// Stand-in for the Cassandra C# driver and server: runs statements on the keyspace's table files.
using System.Threading.Tasks;

namespace Cassandra
{
    internal class Session : ISession
    {
        public Session(string keyspaceDirectory)
        {
            KeyspaceDirectory = keyspaceDirectory;
        }

        private string KeyspaceDirectory { get; }

        public Task<RowSet> ExecuteAsync(IStatement statement)
        {
            var simpleStatement = (SimpleStatement)statement;
            return Task.Run(() => TableStore.Execute(KeyspaceDirectory, CqlStatement.Parse(simpleStatement.Query), simpleStatement.Values));
        }

        /// <summary>
        /// The statement is parsed and checked against its table now, as a server would.
        /// </summary>
        public PreparedStatement Prepare(string query)
        {
            TableStore.Check(KeyspaceDirectory, CqlStatement.Parse(query));
            return new PreparedStatement(query);
        }
    }
}

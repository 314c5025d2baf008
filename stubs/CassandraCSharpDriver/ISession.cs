// Stand-in for the Cassandra C# driver: a connection to a keyspace.
using System.Threading.Tasks;

namespace Cassandra
{
    public interface ISession
    {
        Task<RowSet> ExecuteAsync(IStatement statement);

        PreparedStatement Prepare(string query);
    }
}

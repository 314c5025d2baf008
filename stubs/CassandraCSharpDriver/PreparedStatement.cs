// Stand-in for the Cassandra C# driver: a checked query that is bound to values before it runs.
namespace Cassandra
{
    public class PreparedStatement
    {
        internal PreparedStatement(string query)
        {
            Query = query;
        }

        private string Query { get; }

        public IStatement Bind(params object[] values) => new SimpleStatement(Query, values);
    }
}

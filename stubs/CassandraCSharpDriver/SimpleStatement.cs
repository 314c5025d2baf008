// Stand-in for the Cassandra C# driver: a query with the values for its '?' markers, in order.
namespace Cassandra
{
    public class SimpleStatement : IStatement
    {
        public SimpleStatement(string query, params object[] values)
        {
            Query = query;
            Values = values ?? new object[0];
        }

        internal string Query { get; }
        internal object[] Values { get; }

        /// <summary>
        /// Kept only: the stand-in reads every row at once.
        /// </summary>
        internal int PageSize { get; private set; }

        public SimpleStatement SetPageSize(int pageSize)
        {
            PageSize = pageSize;
            return this;
        }
    }
}

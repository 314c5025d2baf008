// Stand-in for the Cassandra C# driver: the rows a statement returned.
using System.Collections;
using System.Collections.Generic;

namespace Cassandra
{
    public class RowSet : IEnumerable<Row>
    {
        internal RowSet(List<Row> rows)
        {
            Rows = rows;
        }

        private List<Row> Rows { get; }

        public IEnumerator<Row> GetEnumerator() => Rows.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

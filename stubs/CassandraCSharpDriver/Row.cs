// Stand-in for the Cassandra C# driver: one row, its values in the order they were selected.
namespace Cassandra
{
    public class Row
    {
        internal Row(object[] values)
        {
            Values = values;
        }

        private object[] Values { get; }

        /// <summary>
        /// text is a string, timestamp a DateTime in UTC, uuid a Guid.
        /// </summary>
        public T GetValue<T>(int index) => (T)Values[index];
    }
}

// Stand-in for the Cassandra C# driver: socket settings are kept, and nothing times out.
namespace Cassandra
{
    public class SocketOptions
    {
        internal int ReadTimeoutMillis { get; private set; }

        public SocketOptions SetReadTimeoutMillis(int milliseconds)
        {
            ReadTimeoutMillis = milliseconds;
            return this;
        }
    }
}

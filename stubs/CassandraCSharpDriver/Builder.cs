// Stand-in for the Cassandra C# driver: collects the settings a Cluster is built with.
namespace Cassandra
{
    public class Builder
    {
        internal string ContactPoint { get; private set; }
        internal int Port { get; private set; }
        internal string Username { get; private set; }
        internal string Password { get; private set; }
        internal int QueryTimeout { get; private set; }
        internal SocketOptions SocketOptions { get; private set; }
        internal string DefaultKeyspace { get; private set; }

        public Builder AddContactPoint(string address)
        {
            // Each call replaces the stored address, so only the last contact point is kept,
            // unlike the driver, which adds every given address to its contact points.
            ContactPoint = address;
            return this;
        }

        public Builder WithPort(int port)
        {
            Port = port;
            return this;
        }

        public Builder WithCredentials(string username, string password)
        {
            Username = username;
            Password = password;
            return this;
        }

        public Builder WithQueryTimeout(int queryTimeout)
        {
            QueryTimeout = queryTimeout;
            return this;
        }

        public Builder WithSocketOptions(SocketOptions socketOptions)
        {
            SocketOptions = socketOptions;
            return this;
        }

        public Builder WithDefaultKeyspace(string keyspace)
        {
            DefaultKeyspace = keyspace;
            return this;
        }

        public Cluster Build() => new Cluster(this);
    }
}

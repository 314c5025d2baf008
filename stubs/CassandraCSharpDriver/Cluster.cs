// Stand-in for the Cassandra C# driver and server: a cluster is this machine, and its keyspaces
// are folders in the current directory. No traffic is ever sent.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Cassandra
{
    public class Cluster
    {
        internal Cluster(Builder builder)
        {
            Configuration = builder;
        }

        /// <summary>
        /// Port, credentials and timeouts are kept as given; with no network they are not used.
        /// </summary>
        internal Builder Configuration { get; }

        public static Builder Builder() => new Builder();

        /// <summary>
        /// The contact point must be this machine and the default keyspace's folder must exist.
        /// </summary>
        public Task<ISession> ConnectAsync()
        {
            return Task.Run<ISession>(() =>
            {
                var host = Configuration.ContactPoint;
                if (!IsThisMachine(host))
                    throw new NoHostAvailableException($"No host is available: '{host}' is not this machine.");

                var keyspace = Configuration.DefaultKeyspace;
                if (string.IsNullOrEmpty(keyspace) || !Directory.Exists(keyspace))
                    throw new InvalidOperationException($"Keyspace '{keyspace}' does not exist.");

                return new Session(Path.GetFullPath(keyspace));
            });
        }

        private static bool IsThisMachine(string host)
        {
            IPAddress[] addresses;
            try
            {
                addresses = IPAddress.TryParse(host, out var address) ? new[] { address } : Dns.GetHostAddresses(host);
            }
            catch (Exception)
            {
                return false;
            }

            var own = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .ToList();
            return addresses.Length > 0 && addresses.All(a => IPAddress.IsLoopback(a) || own.Contains(a));
        }
    }
}

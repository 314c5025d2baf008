// Stand-in for the Cassandra C# driver's exceptions. With no network only the first is thrown.
using System;

namespace Cassandra
{
    public class NoHostAvailableException : Exception
    {
        public NoHostAvailableException(string message) : base(message)
        {
        }
    }

    public class OperationTimedOutException : Exception
    {
    }

    public class ReadTimeoutException : Exception
    {
    }

    public class ReadFailureException : Exception
    {
    }
}

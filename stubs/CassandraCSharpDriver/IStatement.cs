// Stand-in for the Cassandra C# driver: a statement that a session can run.
namespace Cassandra
{
    public interface IStatement
    {
    }
}

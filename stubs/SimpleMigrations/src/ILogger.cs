// Stand-in for Simple.Migrations' ILogger: receives the migrator's progress messages.
namespace SimpleMigrations
{
    public interface ILogger
    {
        void Info(string message);
    }
}

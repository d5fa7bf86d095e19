// The client's log, which the loading screen names; nothing here writes to it yet.
namespace Loggers
{
    public static class Logger
    {
    }
}

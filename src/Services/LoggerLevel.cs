/*
 * Numbers the log levels from INFO at 0 to CRITICAL at 4, so comparing the numbers orders the
 * levels.
 */
namespace Game.Services {
    public enum LoggerLevel {
        INFO = 0,
        DEBUG = 1,
        WARNING = 2,
        ERROR = 3,
        CRITICAL = 4
    }
}

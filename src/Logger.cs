/*
 * The game's one logger, in the global namespace so that every file reaches it by its bare name
 * (and through `using static Logger`). Messages below the level are dropped; the rest go to the
 * engine's console.
 */
using Game.Services;

public static class Logger
{
    public static LoggerLevel level = LoggerLevel.INFO;

    public static void Log(object message)
    {
        if (level <= LoggerLevel.INFO) { UnityEngine.Debug.Log(message); }
    }

    public static void Warning(object message)
    {
        if (level <= LoggerLevel.WARNING) { UnityEngine.Debug.LogWarning(message); }
    }

    public static void Error(object message)
    {
        if (level <= LoggerLevel.ERROR) { UnityEngine.Debug.LogError(message); }
    }

    public static void Error(string format, object arg)
    {
        Error((object) string.Format(format, arg));
    }
}

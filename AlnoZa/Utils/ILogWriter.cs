/*
 * Logging contract with five levels; each level has a flag saying whether it is written and a
 * method that writes one message.
 */
namespace AlnoZa.Utils
{
    public interface ILogWriter
    {
        bool IsTraceEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarningEnabled { get; }
        bool IsErrorEnabled { get; }
        void Trace(string message);
        void Debug(string message);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
    }
}

/*
 * Declares a minimal logging contract with debug, info and error levels.
 */
namespace WelteZa.Logger
{
    public interface ILog
    {
        void Debug(string message);

        void Info(string message);

        void Error(string message);
    }
}

namespace caltevia.Common.Core.Logging;

/// <summary>
/// Logging facade used throughout the program; messages take string.Format style arguments.
/// </summary>
public interface ILogWrapper
{
    void Trace(string message, params object[] args);

    void Info(string message, params object[] args);

    void Warn(string message, params object[] args);

    void Warn(Exception exception, string message, params object[] args);

    void Error(string message, params object[] args);

    void Error(Exception exception, string message, params object[] args);

    void Error(Exception exception);
}

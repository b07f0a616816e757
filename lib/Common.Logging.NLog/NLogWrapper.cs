/*
 * Forwards each ILogWrapper call unchanged to one NLog logger named "Sync", so every message from
 * this wrapper follows the rules the loaded configuration sets for that name.
 */
using caltevia.Common.Core.Logging;
using NLog;

namespace caltevia.Common.Logging.NLog;

/// <summary>
/// ILogWrapper over one NLog logger.
/// </summary>
public class NLogWrapper : ILogWrapper
{
    /// <summary>
    /// The logger is fetched once, when the instance is created; each instance gets one for the
    /// same name.
    /// </summary>
    private readonly Logger _logger = LogManager.GetLogger("Sync");

    public void Trace(string message, params object[] args) => _logger.Trace(message, args);

    public void Info(string message, params object[] args) => _logger.Info(message, args);

    public void Warn(string message, params object[] args) => _logger.Warn(message, args);

    /// <summary>
    /// The exception travels apart from the formatted message, so NLog layouts can render it.
    /// </summary>
    public void Warn(Exception exception, string message, params object[] args) => _logger.Warn(exception, message, args);

    public void Error(string message, params object[] args) => _logger.Error(message, args);

    public void Error(Exception exception, string message, params object[] args) => _logger.Error(exception, message, args);

    public void Error(Exception exception) => _logger.Error(exception);
}

using NLog;
using NLog.Config;

namespace caltevia.Common.Logging.NLog;

/// <summary>
/// Sets up NLog from a configuration file.
/// </summary>
public static class NLogHelper
{
    /// <summary>
    /// Loads the NLog configuration from the file, relative paths taken from the program's folder.
    /// </summary>
    public static void InitLoggerFromConfigurationFile(string configurationFileName)
    {
        var path = Path.Combine(AppContext.BaseDirectory, configurationFileName);
        LogManager.Configuration = new XmlLoggingConfiguration(path);
    }
}

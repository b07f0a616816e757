using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Plugins.Contracts.Logging;

namespace caltevia.empower.DataClient.Plugins.Shared.Logging;

/// <summary>
/// Writes the plug-ins' messages to the program's log, marked as coming from a plug-in.
/// </summary>
public class PluginLogger : IPluginLogger
{
    private readonly ILogWrapper _logWrapper;

    public PluginLogger(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public void Info(string message) => _logWrapper.Info("Plug-in: {0}", message);
}

namespace caltevia.empower.DataClient.Plugins.Contracts.Logging;

/// <summary>
/// The log that plug-ins and their host write to.
/// </summary>
public interface IPluginLogger
{
    void Info(string message);
}

namespace caltevia.empower.DataClient.Plugins.Contracts;

/// <summary>
/// Loads the plug-ins and hands them the program's services.
/// </summary>
public interface IPluginHost
{
}

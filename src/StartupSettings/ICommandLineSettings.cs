namespace Caltevia.Empower.DataClient.Sync.StartupSettings;

/// <summary>
///     Describes how to handle commandline settings override.
/// </summary>
public interface ICommandLineSettings
{
    /// <summary>
    ///     If discovery of server should be enabled or not
    /// </summary>
    bool EnableHubDiscovery { get; set; }

    /// <summary>
    ///     Whether full reset after start of empowerSync should be executed.
    /// </summary>
    bool FullReset { get; set; }
}

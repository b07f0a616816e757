using CommandLine;

namespace Caltevia.Empower.DataClient.Sync.StartupSettings;

/// <summary>
///     Command line switches of the sync, parsed by CommandLineSettingsProvider.
/// </summary>
public class CommandLineSettings : ICommandLineSettings
{
    /// <inheritdoc />
    [Option("EnableHubDiscovery", Required = false, HelpText = "Publishes the list of local hubs.")]
    public bool EnableHubDiscovery { get; set; }

    /// <inheritdoc />
    [Option("FullReset", Required = false, HelpText = "Deletes the synced data of the active server on start.")]
    public bool FullReset { get; set; }
}

namespace caltevia.empower.DataClient.Common.Contracts;

/// <summary>
/// Values the program reads from the Windows registry.
/// </summary>
public interface IRegistryAccessor
{
    /// <summary>
    /// When the given server was last synced, or null if never.
    /// </summary>
    DateTime? GetLastSyncDate(string serverName);

    bool IsSingleSignOnUsingOSPrimaryAccountDisabled();
}

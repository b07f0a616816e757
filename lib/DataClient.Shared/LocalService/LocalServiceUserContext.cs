namespace Caltevia.Empower.DataClient.Shared.LocalService;

/// <summary>
/// The context the local data service runs in for the current user.
/// </summary>
public class LocalServiceUserContext
{
    /// <summary>The loopback port the service listens on.</summary>
    public int Port { get; set; }
}

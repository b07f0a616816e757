namespace Caltevia.Empower.DataClient.Service.Contracts.Sync;

/// <summary>
/// Checks at intervals that the sync can reach its server.
/// </summary>
public interface IHealthChecker
{
    Task StartTimer();
}

namespace Caltevia.Empower.DataClient.Sync.Shared.Activation;

/// <summary>
/// Activates the solutions the user is licensed for.
/// </summary>
public interface ISolutionActivationService
{
    Task Activate();
}

namespace caltevia.empower.DataClient.AccessContracts.Service;

/// <summary>
/// The sync index of one local database.
/// </summary>
public interface ISyncIndexService
{
}

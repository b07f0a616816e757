using Caltevia.Empower.DataClient.Shared.Model;

namespace Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;

/// <summary>
/// The old (pre feature-tree) feature store.
/// </summary>
public interface IFeatureLocalRepository
{
    Task<List<Feature>> GetAllFeatures();

    /// <summary>
    /// Removes the whole store.
    /// </summary>
    Task RemoveCache();
}

using Caltevia.Empower.DataClient.Shared.Model;

namespace Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;

/// <summary>
/// The feature tree, stored once per feature-tree version.
/// </summary>
public interface IFeatureTreeLocalRepository
{
    /// <summary>
    /// Replaces the stored tree of the given version with these elements.
    /// </summary>
    Task CreateOrUpdateFeatureCache(IEnumerable<FeatureTreeElement> featureTreeElements, int featureTreeVersion);

    /// <summary>
    /// The elements of the given version; empty when that version is not stored.
    /// </summary>
    Task<IEnumerable<FeatureTreeElement>> GetAllFeatures(int featureTreeVersion, FeatureFilterOptions filterOptions);

    /// <summary>
    /// The highest stored version, 0 when none is stored.
    /// </summary>
    Task<int> GetMaxFeatureTreeVersion();
}

using Caltevia.Empower.DataClient.Shared.Configuration;

namespace Caltevia.Empower.DataClient.Shared.Contract;

/// <summary>
/// The product manifest configuration of the installed products' manifests.
/// </summary>
public interface IManifestConfigurationProvider
{
    Task<ProductManifestConfiguration> GetProductManifestConfiguration();
}

using Caltevia.Empower.DataClient.Shared.Enums;

namespace caltevia.Empower.DataClient.Manifest;

/// <summary>
/// Processes the product manifests and the data requests they make.
/// </summary>
public interface IManifestDataRequestManager
{
    Task Initialize(CorePlatformType platformType, bool skipInitialManifestProcessing);
}

// Stand-in for the manifest data request manager, which processes the product manifests and the
// data requests they make. Instead it logs that it processes nothing and returns.
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Enums;

namespace caltevia.Empower.DataClient.Manifest;

/// <summary>
/// Processes no manifests.
/// </summary>
public class ManifestDataRequestManager : IManifestDataRequestManager
{
    private readonly ILogWrapper _logWrapper;

    public ManifestDataRequestManager(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public Task Initialize(CorePlatformType platformType, bool skipInitialManifestProcessing)
    {
        _logWrapper.Info("Manifest data request stand-in ({0}): no manifest is processed.", platformType);

        return Task.CompletedTask;
    }
}

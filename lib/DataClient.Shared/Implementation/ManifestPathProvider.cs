/*
 * Yields the candidate manifest folders, one per application data root, without checking whether
 * either exists, so callers decide which one to use.
 */
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Shared.Contract;

namespace Caltevia.Empower.DataClient.Shared.Implementation;

/// <summary>
/// The <c>manifests</c> folder of the user's, then of the machine-wide application data path.
/// </summary>
public class ManifestPathProvider : IManifestPathProvider
{
    private const string MANIFEST_FOLDER_NAME = "manifests";

    private readonly IApplicationInfo _applicationInfo;

    public ManifestPathProvider(IApplicationInfo applicationInfo)
    {
        _applicationInfo = applicationInfo;
    }

    public IEnumerable<string> GetPossibleManifestDirectories()
    {
        // The iterator is lazy: the flag-false path comes first, so a caller that stops at the
        // first match prefers it, and the second path is built only if enumeration goes on.
        yield return Path.Combine(_applicationInfo.GetApplicationDataPath(false), MANIFEST_FOLDER_NAME);
        yield return Path.Combine(_applicationInfo.GetApplicationDataPath(true), MANIFEST_FOLDER_NAME);
    }
}

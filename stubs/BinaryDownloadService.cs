// Stand-in for the binary download service, which downloads the files of the synced elements.
// Instead it logs that it downloads nothing and returns.
using caltevia.Common.Core.Logging;

namespace caltevia.empower.DataClient.AccessContracts.Service;

/// <summary>
/// Downloads nothing.
/// </summary>
public class BinaryDownloadService : IBinaryDownloadService
{
    private readonly ILogWrapper _logWrapper;

    public BinaryDownloadService(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public void StartDownload() => _logWrapper.Info("Binary download service stand-in: nothing is downloaded.");
}

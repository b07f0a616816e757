// Stand-in for the offline tag service, which loads the library's tags from the server into the
// local cache. Instead it logs that it loads nothing and returns.
using caltevia.Common.Core.Logging;

namespace caltevia.empower.DataClient.AccessContracts.Service;

/// <summary>
/// Loads no tags.
/// </summary>
public class OfflineTagService : IOfflineTagService
{
    private readonly ILogWrapper _logWrapper;

    public OfflineTagService(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public Task GetAllTagsInLibrary()
    {
        _logWrapper.Info("Offline tag service stand-in: no tags are loaded.");

        return Task.CompletedTask;
    }
}

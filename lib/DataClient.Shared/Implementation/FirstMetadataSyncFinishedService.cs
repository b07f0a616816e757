/*
 * Records whether the first metadata sync has finished by the mere presence of an empty flag file;
 * its content is never read. The path is rebuilt on each call from the application data path.
 */
using System.IO.Abstractions;
using caltevia.empower.DataClient.Common.Contracts;

namespace Caltevia.Empower.DataClient.Shared.Implementation;

/// <summary>
/// Keeps the flag as the file <c>FirstMetadataSyncFinished.flag</c> in the user's application data path.
/// </summary>
public class FirstMetadataSyncFinishedService : IFirstMetadataSyncFinishedService
{
    private const string FLAG_FILE_NAME = "FirstMetadataSyncFinished.flag";

    private readonly IApplicationInfo _applicationInfo;
    private readonly IFileSystem _fileSystem;

    public FirstMetadataSyncFinishedService(IApplicationInfo applicationInfo, IFileSystem fileSystem)
    {
        _applicationInfo = applicationInfo;
        _fileSystem = fileSystem;
    }

    private string FlagFilePath => _fileSystem.Path.Combine(_applicationInfo.GetApplicationDataPath(false), FLAG_FILE_NAME);

    public Task<bool> GetIsFirstMetadataSyncFinished() => Task.FromResult(_fileSystem.File.Exists(FlagFilePath));

    public Task SetIsFirstMetadataSyncFinished()
    {
        // The folder is created first because writing a file into a missing folder fails; writing
        // again over an existing flag simply leaves it set.
        _fileSystem.Directory.CreateDirectory(_applicationInfo.GetApplicationDataPath(false));
        _fileSystem.File.WriteAllText(FlagFilePath, string.Empty);

        return Task.CompletedTask;
    }

    public Task ResetFirstMetadataSyncFinished()
    {
        // Deleting only when the flag exists makes a reset of an unset flag do nothing.
        if (_fileSystem.File.Exists(FlagFilePath))
        {
            _fileSystem.File.Delete(FlagFilePath);
        }

        return Task.CompletedTask;
    }
}

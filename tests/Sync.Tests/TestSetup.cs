using Xunit;

// The tests point the process-wide application data folders at their own folders, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Caltevia.Empower.DataClient.Sync.Tests;

/// <summary>
/// A temporary folder that stands in for the user's application data folder (XDG_DATA_HOME on Linux)
/// while a test runs; disposing it restores the variable and deletes the folder.
/// </summary>
public sealed class TestDataRoot : IDisposable
{
    private readonly string _previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    public TestDataRoot()
    {
        Path = Directory.CreateTempSubdirectory("synctest").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path);
    }

    /// <summary>
    /// The folder that LocalApplicationData now names.
    /// </summary>
    public string Path { get; }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previous);
        Directory.Delete(Path, true);
    }
}

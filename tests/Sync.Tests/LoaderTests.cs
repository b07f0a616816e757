using Xunit;

namespace Caltevia.Empower.DataClient.Sync.Tests;

/// <summary>
/// The start's single-instance lock.
/// </summary>
public class LoaderTests
{
    [Fact]
    public void ASecondStartDoesNotGetTheLock()
    {
        bool? first = null, second = null;
        var holdLock = new ManualResetEventSlim();
        // The mutex belongs to the thread that took it, so each start runs on a thread of its own.
        var firstStart = new Thread(() =>
        {
            first = new Loader().AcquireSingleInstanceLock().Result;
            holdLock.Wait();
        });
        firstStart.Start();
        SpinWait.SpinUntil(() => first.HasValue, TimeSpan.FromSeconds(10));

        var secondStart = new Thread(() => second = new Loader().AcquireSingleInstanceLock().Result);
        secondStart.Start();
        secondStart.Join();
        holdLock.Set();
        firstStart.Join();

        Assert.Equal((true, false), (first, second));
    }
}

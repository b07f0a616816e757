namespace caltevia.Common.Core.Async;

/// <summary>
/// Runs an action once after a delay; starting it again before it ran postpones it (debounce).
/// </summary>
public abstract class DelayedOneTimeAction
{
    /// <summary>
    /// Starts the delay, or restarts it if the action has not run yet.
    /// </summary>
    public abstract void Start();
}

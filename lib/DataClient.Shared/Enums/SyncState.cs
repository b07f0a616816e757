/*
 * Lists the sync states: the Running ones first, then NeverStarted, the NotRunning reasons,
 * waiting for a ticket, and Shutdown.
 */
namespace Caltevia.Empower.DataClient.Shared.Enums;

/// <summary>
/// State of the sync as shown by the tray panel.
/// </summary>
public enum SyncState
{
    /// <summary>
    /// No member has an explicit value, so each takes its position (Starting is 0, Shutdown 23);
    /// inserting a member shifts every later number.
    /// </summary>
    Starting,
    Running,
    RunningSyncFirstRun,
    RunningCleanupRequest,
    RunningClearRequest,
    RunningClearProcessing,
    RunningConfirmExitRequest,
    NeverStarted,
    NotRunningNoError,
    NotRunningNetworkWarning,
    NotRunningNetworkError,
    NotRunningTrustProblem,
    NotRunningHarddriveError,
    NotRunningGeneralError,
    NotRunningAuthorizationError,
    NotRunningNoValidUser,
    NotRunningUnauthorizedError,
    NotRunningSyncNotConfigured,
    NotRunningNetworkDirectoryNotFound,
    NotRunningNetworkServerAppDisabled,
    NotRunningLoggedOut,
    NotRunningExternalAuthorizationProblemError,
    StoppedWaitingForTicket,
    Shutdown
}

namespace Caltevia.Empower.DataClient.Shared.Model;

/// <summary>
/// Names of settings the sync program reads from the settings store.
/// </summary>
public static class SyncSettings
{
    /// <summary>
    /// The platform flavour (a <c>CorePlatformType</c> name); its name since the settings were scoped.
    /// </summary>
    public const string CorePlatformType = "client.core.PlatformType";
}

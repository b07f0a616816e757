namespace Caltevia.Empower.DataClient.Shared.Enums;

/// <summary>
/// Whether the service configuration may be answered from its cache (Local) or is read again (None).
/// </summary>
public enum ConfigCacheMode
{
    Local,
    None
}

namespace Caltevia.Empower.DataClient.Shared.Enums;

/// <summary>
/// Which local database file a provider or repository works on.
/// </summary>
public enum DbFileProviderType
{
    Empower,
    Primary,
    V1,
    LOCAL,
    Backup
}

namespace Caltevia.Empower.DataClient.Shared.Enums;

/// <summary>
/// The platform flavour stored in the settings database.
/// </summary>
public enum CorePlatformType
{
    Classic,
    Enterprise
}

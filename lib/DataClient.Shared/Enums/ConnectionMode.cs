namespace Caltevia.Empower.DataClient.Shared.Enums;

/// <summary>
/// What a connection to the library carries.
/// </summary>
public enum ConnectionMode
{
    Metadata
}

namespace Caltevia.Empower.DataClient.Shared.Contract;

/// <summary>
/// Drops the cached location (and content) of RemoteServiceConfig.xml, e.g. after the file was moved.
/// </summary>
public interface IServiceConfigurationInvalidator
{
    void InvalidateConfigurationFileDirectory();
}

namespace Caltevia.Empower.DataClient.Sync.Shared.Plugin;

/// <summary>
/// Keeps the plug-ins' tokens in an encrypted file.
/// </summary>
public interface IEncryptedFileTokenStore
{
}

// Stand-in for the encrypted file token store, which keeps the plug-ins' tokens in an encrypted
// file. Instead it logs, when made, that it keeps none.
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.Sync.Shared.Plugin;

/// <summary>
/// Keeps no tokens.
/// </summary>
public class EncryptedFileTokenStore : IEncryptedFileTokenStore
{
    public EncryptedFileTokenStore(ILogWrapper logWrapper)
    {
        logWrapper.Trace("Encrypted file token store stand-in: no tokens are kept.");
    }
}

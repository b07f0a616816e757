using Microsoft.IdentityModel.Tokens;

namespace Caltevia.Empower.DataClient.Shared.LocalService;

/// <summary>
/// Supplies what the local data service needs: its port, the local user it serves and how its
/// bearer tokens are validated.
/// </summary>
public interface ILocalServiceContextProvider
{
    /// <summary>Reads the context the local data service is hosted with.</summary>
    Task<LocalServiceUserContext> GetUserContext();

    /// <summary>The identifier a token's name must equal: the operating system user's name.</summary>
    Task<string> GetUserIdentifier();

    /// <summary>Parameters that check a token's signature against the configured signing key.</summary>
    TokenValidationParameters GetTokenValidationParameters();
}

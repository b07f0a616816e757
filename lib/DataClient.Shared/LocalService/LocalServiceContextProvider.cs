using System.Text;
using System.Text.Json;
using Caltevia.Empower.DataClient.Shared.Contract;
using Microsoft.IdentityModel.Tokens;

namespace Caltevia.Empower.DataClient.Shared.LocalService;

/// <summary>
/// Reads <c>LocalServiceConfig.json</c> from the folder of RemoteServiceConfig.xml, e.g.
/// <c>{ "Port": 5123, "TokenSigningKey": "at least 32 characters of secret text" }</c>.
/// Tokens are HMAC-SHA256 signed with the key's UTF-8 bytes and carry the OS user's name in
/// their <c>name</c> claim. The file is read on every call.
/// </summary>
public class LocalServiceContextProvider : ILocalServiceContextProvider
{
    private const string CONFIG_FILE_NAME = "LocalServiceConfig.json";

    private readonly IServiceConfiguration _serviceConfiguration;

    public LocalServiceContextProvider(IServiceConfiguration serviceConfiguration)
    {
        _serviceConfiguration = serviceConfiguration;
    }

    public Task<LocalServiceUserContext> GetUserContext()
    {
        using var config = ReadConfig();
        var port = config.RootElement.GetProperty("Port").GetInt32();

        return Task.FromResult(new LocalServiceUserContext { Port = port });
    }

    public Task<string> GetUserIdentifier() => Task.FromResult(Environment.UserName);

    public TokenValidationParameters GetTokenValidationParameters()
    {
        using var config = ReadConfig();
        var signingKey = config.RootElement.GetProperty("TokenSigningKey").GetString();

        // Signer and receiver are the same machine's user, so issuer and audience say nothing.
        return new TokenValidationParameters
        {
            IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(signingKey)),
            ValidateIssuer = false,
            ValidateAudience = false,
            NameClaimType = "name"
        };
    }

    private JsonDocument ReadConfig()
    {
        // ConfigurationFileDirectory is the full path of RemoteServiceConfig.xml itself.
        var directory = Path.GetDirectoryName(_serviceConfiguration.ConfigurationFileDirectory);

        return JsonDocument.Parse(File.ReadAllText(Path.Combine(directory, CONFIG_FILE_NAME)));
    }
}

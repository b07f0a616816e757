/*
 * Starts the local data service over Kestrel on a free loopback port and checks who may connect to
 * its SignalR hubs, the debug list of hub paths, and the JSON converters. LocalService writes both
 * config files, builds a container from the log, common-types and configuration modules, asks the
 * context provider for the port, and hosts Startup with the container added as a singleton. Tests
 * make tokens with JsonWebTokenHandler, signed with HMAC-SHA256 using the key the JSON file gives
 * the service, and pass them to the hub as the access_token query value.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using Autofac;
using caltevia.empower.DataClient.Common.JSON;
using Caltevia.Empower.DataClient.Shared.LocalService;
using Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;
using Caltevia.Empower.DataClient.Sync.StartupSettings;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace Caltevia.Empower.DataClient.Sync.Tests;

/// <summary>
/// The local data service: Startup hosted as Loader hosts it, on the port and key of LocalServiceConfig.json.
/// </summary>
public class LocalServiceTests
{
    /// <summary>
    /// HMAC-SHA256 signing keys must be at least 256 bits long, so this text is kept at 32 bytes or
    /// more; the same text is written into LocalServiceConfig.json.
    /// </summary>
    private const string SigningKey = "local-service-test-key-of-at-least-32-bytes";

    [Fact]
    public async Task Hubs_AdmitLocalUserTokenAsAccessToken_RefuseOtherUserAndNoToken()
    {
        using var root = new TestDataRoot();
        await using var service = await LocalService.Start(root, enableHubDiscovery: false);

        // A token that names the current operating-system user and is signed with the service key
        // is accepted.
        var admitted = Connect(service.Port, Token(Environment.UserName));
        await admitted.StartAsync();
        Assert.Equal(HubConnectionState.Connected, admitted.State);
        await admitted.DisposeAsync();

        // Same key and shape, only the user differs: the name check refuses it.
        var otherUser = await Assert.ThrowsAsync<HttpRequestException>(() => Connect(service.Port, Token("someone-else")).StartAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, otherUser.StatusCode);

        // A request with no token at all is also refused with 401.
        var noToken = await Assert.ThrowsAsync<HttpRequestException>(() => Connect(service.Port, null).StartAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, noToken.StatusCode);

        // A token signed with another key.
        var wrongKey = await Assert.ThrowsAsync<HttpRequestException>(
            () => Connect(service.Port, Token(Environment.UserName, SigningKey + "-other")).StartAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, wrongKey.StatusCode);

        using var http = new HttpClient();
        // With discovery switched off, the debug list route answers 404.
        var discovery = await http.GetAsync($"http://localhost:{service.Port}/DebugClient/Hubs");
        Assert.Equal(HttpStatusCode.NotFound, discovery.StatusCode);
    }

    [Fact]
    public async Task HubDiscovery_ListsEveryHubPathOnce_WhenEnabled()
    {
        using var root = new TestDataRoot();
        await using var service = await LocalService.Start(root, enableHubDiscovery: true);

        using var http = new HttpClient();
        var paths = await http.GetFromJsonAsync<List<string>>($"http://localhost:{service.Port}/DebugClient/Hubs");

        // Thirty-four hub paths are expected, so adding or removing a hub changes this count.
        Assert.Equal(34, paths.Count);
        // The distinct count equals the full count, so no path is listed twice.
        Assert.Equal(paths.Count, paths.Distinct().Count());
        Assert.Contains("/SettingsHub", paths);
        Assert.Contains("/CampaignHub", paths);
    }

    [Fact]
    public void Converters_WriteCultureByName_ReadIdsAsText()
    {
        var options = new JsonSerializerOptions();
        options.Converters.Add(new PrefixIdTextJsonConverter());
        options.Converters.Add(new CultureJsonConverter());

        // CultureJsonConverter writes a culture as its name string and reads it back from one.
        Assert.Equal("\"de-DE\"", JsonSerializer.Serialize(new CultureInfo("de-DE"), options));
        Assert.Equal("fr-CH", JsonSerializer.Deserialize<CultureInfo>("\"fr-CH\"", options).Name);

        // An id sent as a number arrives as its text; string ids and null stay as they are.
        var ids = JsonSerializer.Deserialize<List<string>>("[\"e-1f2\", 123456789012, null]", options);
        Assert.Equal(new[] { "e-1f2", "123456789012", null }, ids);
    }

    private static HubConnection Connect(int port, string token)
    {
        // With a null token the query is left off, so the request carries no token.
        var query = token == null ? string.Empty : $"?access_token={token}";

        return new HubConnectionBuilder().WithUrl($"http://localhost:{port}/SettingsHub{query}").Build();
    }

    /// <summary>
    /// The key defaults to the service key, and passing any other key yields a token the service
    /// must refuse. Each token expires five minutes after it is made.
    /// </summary>
    private static string Token(string userName, string key = SigningKey)
        => new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(new[] { new Claim("name", userName) }),
            Expires = DateTime.UtcNow.AddMinutes(5),
            SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256)
        });

    /// <summary>
    /// Writes RemoteServiceConfig.xml and LocalServiceConfig.json (free loopback port) under the test's data root,
    /// builds a container from the real modules and hosts Startup as Loader.StartLocalService does.
    /// </summary>
    private sealed class LocalService : IAsyncDisposable
    {
        private IContainer _container;
        private IWebHost _host;

        public int Port { get; private set; }

        public static async Task<LocalService> Start(TestDataRoot root, bool enableHubDiscovery)
        {
            var configFolder = Directory.CreateDirectory(Path.Combine(root.Path, "empower")).FullName;
            File.WriteAllText(Path.Combine(configFolder, "RemoteServiceConfig.xml"),
                "<RemoteServiceConfig ActiveServer=\"srv\"><ServerEndpoint Name=\"srv\" Url=\"https://srv.example/\" /></RemoteServiceConfig>");

            // Binding to port 0 lets the operating system choose a free port; the listener is then
            // stopped so the service can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Doubled braces are literal braces in the interpolated string, so the file reads {
            // "Port": n, "TokenSigningKey": "..." }.
            File.WriteAllText(Path.Combine(configFolder, "LocalServiceConfig.json"),
                $"{{ \"Port\": {freePort}, \"TokenSigningKey\": \"{SigningKey}\" }}");

            var builder = new ContainerBuilder();
            builder.RegisterModule<LogModule>();
            builder.RegisterModule<CommonTypesModule>();
            builder.RegisterModule<ConfigurationModule>();
            // EnableHubDiscovery decides whether the debug list of hub paths is served.
            builder.RegisterInstance(new CommandLineSettings { EnableHubDiscovery = enableHubDiscovery }).As<ICommandLineSettings>();

            var service = new LocalService { _container = builder.Build() };
            // The port is taken from the context the provider builds, which reads
            // LocalServiceConfig.json; freePort is not used directly.
            var context = await service._container.Resolve<ILocalServiceContextProvider>().GetUserContext();
            service.Port = context.Port;
            // The built container is handed to the host as a singleton, and the host listens only
            // on localhost at that port.
            service._host = new WebHostBuilder()
                .ConfigureServices(c => c.AddSingleton(service._container))
                .UseKestrel()
                .UseUrls($"http://localhost:{context.Port}/")
                .UseStartup<Startup>()
                .Build();
            await service._host.StartAsync();

            return service;
        }

        /// <summary>
        /// The host is stopped before it is disposed, and the container is disposed last because
        /// the host's services come from it.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await _host.StopAsync();
            _host.Dispose();
            _container.Dispose();
        }
    }
}

/*
 * Passes the base data-path migration two folders under the base application data path, read with
 * the flag false, plus the logging, configuration invalidation and anonymizing services unchanged.
 */
using System.IO;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Shared.Contract;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

public class LocalCalteviaToEmpowerDataPathMigration : BaseCalteviaToEmpowerDataPathMigration
{
    /// <summary>
    /// Both paths share one root: the first nests empower under a vendor folder, the second puts it
    /// directly under the root.
    /// </summary>
    public LocalCalteviaToEmpowerDataPathMigration(ILogWrapper logWrapper, IApplicationInfo applicationInfo, IServiceConfigurationInvalidator serviceConfigurationInvalidator, IStringAnonymizer stringAnonymizer) : base(
        logWrapper,
        Path.Combine(applicationInfo.GetBaseApplicationDataPath(false), "Example Vendor", "empower"),
        Path.Combine(applicationInfo.GetBaseApplicationDataPath(false), "empower"),
        serviceConfigurationInvalidator,
        stringAnonymizer)
    {
    }
}

/*
 * Same as the local variant except that the base application data path is read with the flag true,
 * so both folders come from that root.
 */
using System.IO;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Shared.Contract;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

public class MachineWideCalteviaToEmpowerDataPathMigration : BaseCalteviaToEmpowerDataPathMigration
{
    /// <summary>
    /// The first path nests empower under a vendor folder; the second places empower directly under
    /// the same root, so only that vendor level differs.
    /// </summary>
    public MachineWideCalteviaToEmpowerDataPathMigration(ILogWrapper logWrapper, IApplicationInfo applicationInfo, IServiceConfigurationInvalidator serviceConfigurationInvalidator, IStringAnonymizer stringAnonymizer) : base(
        logWrapper,
        Path.Combine(applicationInfo.GetBaseApplicationDataPath(true), "Example Vendor", "empower"),
        Path.Combine(applicationInfo.GetBaseApplicationDataPath(true), "empower"),
        serviceConfigurationInvalidator,
        stringAnonymizer)
    {
    }
}

/*
 * Registers the container's logger and the path anonymizer.
 */
using Autofac;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using caltevia.Common.Logging.NLog;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

/// <summary>
/// Logging and the anonymizer for logged paths.
/// </summary>
public class LogModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // One logger instance serves the whole container, while the anonymizer is made anew for
        // each resolution.
        builder.RegisterType<NLogWrapper>().As<ILogWrapper>().SingleInstance();
        builder.RegisterType<StringAnonymizer>().As<IStringAnonymizer>();
    }
}

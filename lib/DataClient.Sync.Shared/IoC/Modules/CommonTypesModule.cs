/*
 * Registers the file system abstraction and the application info and path services, each anew per
 * resolution; ServiceConfiguration and SyncVersionProvider reach the disk only through
 * IFileSystem.
 */
using System.IO.Abstractions;
using Autofac;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Common.Info;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

/// <summary>
/// The file system and the program's paths.
/// </summary>
public class CommonTypesModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // Maps IFileSystem onto the real disk, so a test can register a substitute instead.
        builder.RegisterType<FileSystem>().As<IFileSystem>();
        builder.RegisterType<ApplicationInfo>().As<IApplicationInfo>();
        builder.RegisterType<ApplicationPathProvider>().As<IApplicationPathProvider>();
    }
}

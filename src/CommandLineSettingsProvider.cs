/*
 * Parses the process command line once, on first access of Instance, into the settings that Loader
 * reads and registers in its container.
 */
using CommandLine;
using Caltevia.Empower.DataClient.Sync.StartupSettings;
using System;

namespace Caltevia.Empower.DataClient.Sync
{
    public class CommandLineSettingsProvider
    {
        private static CommandLineSettingsProvider _instance;
        public static CommandLineSettingsProvider Instance => _instance ??= new();

        public ICommandLineSettings CommandLineSettings { get; }

        private CommandLineSettingsProvider()
        {
            CommandLineSettings = ParseCommandLineSettings();
        }

        /// <summary>
        /// Matching is case-insensitive and unknown arguments are ignored. If parsing fails, the
        /// default-constructed settings are returned instead of the parsed ones.
        /// </summary>
        private CommandLineSettings ParseCommandLineSettings()
        {
            var commandLineSettings = new CommandLineSettings();
            new Parser(x =>
            {
                x.IgnoreUnknownArguments = true;
                x.CaseInsensitiveEnumValues = true;
                x.CaseSensitive = false;
            }).ParseArguments<CommandLineSettings>(Environment.GetCommandLineArgs())
                .WithParsed(options =>
                {
                    commandLineSettings = options;
                });

            return commandLineSettings;
        }
    }
}

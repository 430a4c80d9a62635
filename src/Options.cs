/*
 * Declares the command-line flags that Program parses with the CommandLine library. Program turns
 * dryrun, force and interactive into a RunMode and rejects any mix of them. It turns debug and
 * verbose into the console log level.
 */
using CommandLine;

namespace Dorrevio.Service.BillingService
{
    class Options
    {
        /// <summary>
        /// Left null when not given; Program then falls back to the application's default config
        /// path.
        /// </summary>
        [Option('c', "conf", Required = false,
           HelpText = "Configuration file path (default ~/.config/cbu/billing.yaml).")]
        public string ConfigName { get; set; }

        /// <summary>
        /// Passing this flag and passing no mode flag both give RunMode.Default.
        /// </summary>
        [Option('i', "interactive", Required = false, Default = false,
            HelpText = "Prompt before running. This is the default.")]
        public bool Interactive { get; set; }

        [Option('n', "dryrun", Required = false, Default = false,
           HelpText = "Show the events that would be queued, but do not queue them.")]
        public bool DryRun { get; set; }

        [Option('f', "force", Required = false, Default = false,
            HelpText = "Don't prompt for confirmation")]
        public bool Force { get; set; }

        [Option('v', "verbose", Required = false, Default = false,
           HelpText = "Verbose output  (print log messages >= INFO to stderr).")]
        public bool Verbose { get; set; }

        /// <summary>
        /// When both this and Verbose are set, Debug wins and the console level is Debug.
        /// </summary>
        [Option('D', "debug", Required = false, Default = false,
           HelpText = "Debug output (print log messages >= DEBUG to stderr).")]
        public bool Debug { get; set; }
    }
}

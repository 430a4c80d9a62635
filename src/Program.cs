/*
 * Entry point of the billing run. Main parses the arguments into static fields, then sets up
 * logging at a console level taken from them. It starts the application lock thread, loads the
 * YAML configuration and runs BillingService in the chosen mode. The order matters because the
 * console level and config path come from parsing. The finally block sets the release flag and
 * joins the lock thread on success or failure.
 */
using CommandLine;
using log4net;
using log4net.Core;
using Dorrevio.Net.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Dorrevio.Service.BillingService
{
    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);


        private static string _mConfigName = null;
        private static bool _mVerbose = false;
        private static bool _mDebug = false;
        private static RunMode _mMode = RunMode.Default;
        public static Thread singleton;

        /// <summary>
        /// Assign static class-scope varables
        /// Also performes some sanity checks
        /// </summary>
        /// <param name="_opts">Options param pased on the command line</param>
        private static void ParseOptions(Options _opts)
        {
            _mConfigName = _opts.ConfigName;
            // A null or empty name skips this check; Main then loads the default config path.
            if (!string.IsNullOrEmpty(_mConfigName) && !File.Exists(_mConfigName))
            {
                log.Fatal("No such file exists " + _mConfigName);
                Environment.Exit(1);
                return;
            }
            _mVerbose = _opts.Verbose;
            _mDebug = _opts.Debug;

            // Counts how many of the three mode flags are set; for example --dryrun --force gives
            // 2, which ends the process with exit code 1.
            if (new List<bool>() { _opts.DryRun, _opts.Force, _opts.Interactive }
                .Count(o => o) > 1)
            {
                string msg = "Conflicting options. Specify only one of " +
                    "--dryrun, --force, or --interactive. " +
                    "--interactive is the default.";
                Console.Error.WriteLine(msg);
                Environment.Exit(1);
                return;
            }

            // At most one flag can be set here after the conflict check, so the order of the
            // checks only chooses the mode.
            if (_opts.DryRun) { _mMode = RunMode.DryRun; }
            else if (_opts.Interactive) { _mMode = RunMode.Default; }
            else if (_opts.Force) { _mMode = RunMode.Force; }
            else
            {
                _mMode = RunMode.Default;
            }

            if (_mDebug)
            {
                Console.WriteLine($"Config Name: {_mConfigName} " +
                    $"Verbose: {_mVerbose} Debug: {_mDebug} " +
                    $"Mode: {_mMode}");
            }
        }

        private static void ParseError(IEnumerable<Error> _errs)
        {
            DorrevioUtil.ParseError(_errs);
        }

        private static void ParseArguments(string[] _args)
        {
            // ParseOptions runs only if parsing succeeds; otherwise the errors go to ParseError
            // and the static fields keep their defaults.
            Parser.Default.ParseArguments<Options>(_args)
                .WithParsed(ParseOptions)
                .WithNotParsed(ParseError);
        }

        static void Main(string[] _args)
        {
            try
            {
                const string application = "billing";
                ParseArguments(_args);

                DorrevioLog.InitLog(DorrevioUtil.GetLogConfig(application));
                // Debug gives Level.Debug, otherwise Verbose gives Level.Info, otherwise only
                // warnings and above reach the console.
                DorrevioLog.InitConsole(_mDebug ? Level.Debug : _mVerbose ? Level.Info : Level.Warn);

                singleton = DorrevioUtil.ApplicationLock(application);
                singleton.Start();

                // A path given with --conf takes precedence over the default path from
                // GetAppConfig.
                _ = YamlConfManager.LoadYamlConfiguration(_mConfigName ?? DorrevioUtil.GetAppConfig(application));
                // Stores the ApplicationEnv setting in the log4net global context as _Environment,
                // so it is available to every later log entry.
                log4net.GlobalContext.Properties["_Environment"] = YamlConfManager.GetScalarValue("appSetting", "ApplicationEnv");
                BillingService billingService = new BillingService();
                billingService.RunBillingService(_mMode);
            }
            catch (Exception E)
            {
                log.Fatal("Some Error Occurred !!", E);
                Environment.Exit(1);
                return;
            }
            finally
            {
                // Sets the release flag before waiting on the lock thread. The null check covers
                // failures that happen before the thread was created.
                DorrevioUtil._mSingletonRelease = true;
                if (singleton != null)
                    singleton.Join();
            }
        }
    }
}
